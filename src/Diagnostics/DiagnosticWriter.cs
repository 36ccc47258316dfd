namespace Diagnostics
{
	/// <summary>
	/// Reports type warnings before the base checks. Restricted types get warning 403 with the full
	/// name, and unsupported types get warning 37 with the short name. Either warning ends the
	/// check, and a type that is both gets only 403. The writer is always enabled.
	/// </summary>
	internal class DiagnosticWriter : NullLiterals.LogWriterBase
	{
		public DiagnosticWriter(Context.SourceLocation location) : base(Descriptors.TypeDescriptor.Quaternary, location)
		{
		}

		public override void WriteDiagnostics(Data.Options.OptionSet options, ModelTypes.TypeInfo type, bool strict)
		{
			if (type.IsRestricted())
			{
				options.GetSiblingCursor().ReportWarning(403, Location, Messages.StringTable.Get(137542), type.GetFullName());
				return;
			}

			if (ModelTypes.TypeInfo.IsUnsupported(type))
			{
				options.GetSiblingCursor().ReportWarning(37, Location, Messages.StringTable.Get(137786), type.GetName());
				return;
			}

			base.WriteDiagnostics(options, type, strict);
		}

		public override string GetCategory()
		{
			return Messages.StringTable.Get(1300);
		}

		public override bool IsEnabled()
		{
			return true;
		}

		public override System.Linq.Expressions.Expression CreateNullConstant(Flags.BitFlags flags)
		{
			// The constant has no type argument, so it is typed as object.
			return System.Linq.Expressions.Expression.Constant(null);
		}
	}
}
