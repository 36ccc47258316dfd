/*
 * A use of a parameter of a body as a value: slot Index of its host's signature. Loading reads
 * the argument, which sits one slot later when the method has an instance; a ref or out
 * parameter is read and written through the address it holds.
 */
using System.Reflection.Emit;
using Context;
using Data.Options;
using ILWriting;
namespace Hosting
{
	public class ParameterNode : ExpressionModel.Expression2
	{
		public readonly EmitterHost Host;

		public readonly int Index;

		public ParameterNode(EmitterHost host, int index, SourceLocation location)
		{
			Host = host;
			Index = index;
			this.location = location;
		}

		// A resolved reference to the same parameter at another place.
		public ExpressionModel.Expression2 Bind(OptionSet options, SourceLocation location)
		{
			return new ParameterNode(Host, Index, location).Resolve(options);
		}

		public override ExpressionModel.Expression2 Resolve(OptionSet options)
		{
			// In the body of a method that moved into a generated class (an iterator's MoveNext),
			// the parameter is read from the field of that class that keeps it.
			MethodDeclarations.DescriptorBase method = options.Inner as MethodDeclarations.DescriptorBase;
			Scopes.EmitScope scope = method == null ? null : method.ContainingType as Scopes.EmitScope;
			AttributeRecords.AccessorMethod field = scope == null ? null : scope.GetHoistedParameter(Host, Index);
			if (field != null)
			{
				Components.ComponentBase value = new Components.ComponentBase(field, location);
				value.VjNfUrHync = new App.Visiting.PassThroughVisitor(options.GetDocumentRange(), location);
				return value.Resolve(options);
			}
			if (Type == null && Host.Signature != null)
			{
				Type = Host.Signature.GetTypes()[Index];
			}
			return this;
		}

		public override void Emit(ILWriter writer)
		{
			writer.GetGenerator().Emit(OpCodes.Ldarg, Slot(writer));
			// A ref or out parameter holds the address of the value.
			if (IsByReference())
			{
				writer.EmitLoadIndirect(Type);
			}
		}

		// The argument's slot: one later when the method (or constructor) has an instance.
		private short Slot(ILWriter writer)
		{
			MemberModel.CacheBackend method = writer.GetTypeContext() as MemberModel.CacheBackend;
			bool isStatic = method != null && (method.GetModifiers() & ModifierFlags.ModifierFlags.STATIC) != 0;
			return (short)(isStatic ? Index : Index + 1);
		}

		private bool IsByReference()
		{
			return Host.Signature != null && Index < Host.Signature.GetCount() && (Host.Signature[Index].y09agIGNjhf() & ParameterDeclarations.Argument.BindingKind.RefOutMask) != 0;
		}

		// As an assignment target (the last step of Assign and of a name's Bind): resolved like
		// a read.
		public override ExpressionModel.Expression2 Rewrite(OptionSet options, ExpressionModel.Expression2 value)
		{
			return Resolve(options);
		}

		// As an assignment target: the value on the stack goes into the argument's slot.
		public override void Assign(ILWriter writer)
		{
			if (!IsByReference())
			{
				writer.GetGenerator().Emit(OpCodes.Starg, Slot(writer));
				return;
			}
			// A ref or out parameter: the value is stored at the address it holds.
			LocalBuilder value = writer.DeclareLocal(Type);
			writer.GetGenerator().Emit(OpCodes.Stloc, value);
			writer.GetGenerator().Emit(OpCodes.Ldarg, Slot(writer));
			writer.GetGenerator().Emit(OpCodes.Ldloc, value);
			writer.GetGenerator().Emit(OpCodes.Stobj, Type.GetRuntimeType());
			writer.ReleaseLocal(value, Type);
		}
	}
}
