/*
 * Wraps an expression node so that reduce, rewrite, bind, equality, hashing and conversion go
 * straight to the inner node, while emission adds a binder step that takes the emitted value.
 * Analyze runs once and caches its result in analyzed. After that, the emission paths use the
 * analyzed node instead of building a binder. GetBinder creates the binder lazily from the inner
 * type, and EmitChain emits the inner value into it.
 */
using System.Runtime.CompilerServices;

#pragma warning disable 109
namespace ExpressionWrappers
{
	internal partial class ExpressionWrapper : ExpressionModel.Expression2, AddressableValues.BoxingSite
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool CanReduce()
		{
			return inner.CanReduce();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ExpressionModel.Expression2 Create(object expr)
		{
			// Nodes that provide their own expression skip wrapping; everything else gets a
			// wrapper with useDefaultValue false, whereas WrapOrCreate passes true.
			WrappedExpressionProviders.IWrappedExpressionProvider provider = expr as WrappedExpressionProviders.IWrappedExpressionProvider;
			if (provider != null)
			{
				return provider.QwSyOUIWLs();
			}
			return ExpressionWrapper.Create(expr, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ExpressionModel.Expression2 WrapOrCreate(object a)
		{
			WrappedExpressionProviders.IWrappedExpressionProvider provider = a as WrappedExpressionProviders.IWrappedExpressionProvider;
			if (provider != null)
			{
				return provider.QwSyOUIWLs();
			}
			return ExpressionWrapper.Create(a, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ExpressionWrapper Create(object expr, bool useDefaultValue)
		{
			return new ExpressionWrapper((ExpressionModel.Expression2)expr, useDefaultValue);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ExpressionModel.Expression2 VisitCallSite(Data.Options.OptionSet a)
		{
			return inner.VisitCallSite(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override ExpressionModel.Expression2 ResolveSelf(Data.Options.OptionSet a)
		{
			return this;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ExpressionModel.Expression2 BindAssignmentTarget(Data.Options.OptionSet a, ExpressionModel.Expression2 b)
		{
			// Replaces the inner node but returns the wrapper itself, so callers keep referring to
			// the same wrapper.
			inner = inner.BindAssignmentTarget(a, b);
			return this;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Emit(ILWriting.ILWriter a)
		{
			EmitChain(a);
			CallEmission.MethodCallEmitter emitter = default(CallEmission.MethodCallEmitter);
			emitter.receiver = this;
			// The flag picks which member of the inner type is called on the emitted value:
			// CastToMember when true, CastToCall when false.
			if (useDefaultValue)
			{
				emitter.EmitCore(a, ReflectionHelpers.BindingHelpers.CastToMember(inner.Type), null, false, default(Context.SourceLocation?));
			}
			else
			{
				emitter.EmitCore(a, ReflectionHelpers.BindingHelpers.CastToCall(inner.Type), null, false, default(Context.SourceLocation?));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EmitWithCache(ILWriting.ILWriter a)
		{
			EmitChain(a);
			CallEmission.MethodCallEmitter emitter = default(CallEmission.MethodCallEmitter);
			emitter.receiver = this;
			emitter.EmitCore(a, ReflectionHelpers.BindingHelpers.CastToBinding(inner.Type), null, false, default(Context.SourceLocation?));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Prepare(ILWriting.ILWriter a)
		{
			inner.Prepare(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ExpressionModel.Expression2 Analyze(ILWriting.ILWriter a)
		{
			// Only the first call analyzes; later calls return at once with the cached result.
			if (analyzed == null)
			{
				analyzed = inner.Analyze(a);
			}
			return this;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Equals(object obj)
		{
			ExpressionWrapper other = obj as ExpressionWrapper;
			// Two wrappers are equal when their inner nodes are equal, which matches GetHashCode,
			// since it also uses the inner node.
			return other != null && inner.Equals((object)other.inner);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Bind(FlowAnalysis.CanHandleContext a)
		{
			inner.Bind(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public ExpressionModel.Expression2 Inner()
		{
			return inner;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHashCode()
		{
			return inner.GetHashCode();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public override bool HasValue()
		{
			return inner.HasValue();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EmitChain(ILWriting.ILWriter a)
		{
			// Returns early when a binder already exists, when an analyzed node exists, or when
			// inner is a generic parameter reference; otherwise it emits inner and then hands the
			// writer to a newly created binder.
			if (binder != null)
			{
				return;
			}
			if (analyzed != null)
			{
				return;
			}
			if (inner is Generics.GenericParamRef)
			{
				return;
			}
			inner.Emit(a);
			GetBinder().ITJrITZwGT(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EmitCollection(ILWriting.ILWriter a)
		{
			// Picks the source in this order: the analyzed node, then a generic parameter
			// reference emitted directly, and only otherwise the binder.
			if (analyzed != null)
			{
				analyzed.Emit(a);
				return;
			}
			if (inner is Generics.GenericParamRef)
			{
				inner.Emit(a);
				return;
			}
			GetBinder().l9saMX5GiAR(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override System.Linq.Expressions.Expression ToExpression(Flags.BitFlags a)
		{
			return inner.ToExpression(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EmitWithTarget(ILWriting.ILWriter a, VarianceAndAddressFlags.EmitFlags b)
		{
			AddressableValues.BoxingSite site;
			// An analyzed node that is not itself a boxing site is emitted first into a fresh
			// binder over its type. Without an analyzed node, only a generic parameter reference
			// can serve as the site, and anything else falls back to the shared binder.
			if (analyzed != null)
			{
				site = analyzed as AddressableValues.BoxingSite;
				if (site == null)
				{
					Binding.Binder boxer = new Binding.Binder(analyzed.Type);
					analyzed.Emit(a);
					boxer.ITJrITZwGT(a);
					site = boxer;
				}
			}
			else
			{
				site = inner as Generics.GenericParamRef;
			}
			if (site == null)
			{
				GetBinder().EmitWithTarget(a, b);
				return;
			}
			site.EmitWithTarget(a, b);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		private Binding.Binder GetBinder()
		{
			// Gives null if analyzed was set before any binder existed; every caller checks
			// analyzed first, so they do not reach that case.
			if (binder == null && analyzed == null)
			{
				binder = new Binding.Binder(inner.Type);
			}
			return binder;
		}

		private ExpressionModel.Expression2 inner;

		private Binding.Binder binder;

		private ExpressionModel.Expression2 analyzed;

		private readonly bool useDefaultValue;
	}
}
