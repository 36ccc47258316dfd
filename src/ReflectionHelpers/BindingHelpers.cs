/*
 * Helpers that take a constructed type and look up a member on it through the binding context,
 * returning the result as an attribute builder source. Other helpers pull out the type's first
 * type argument and pass it to a call made through an emit context. CastToExpression matches by a
 * signature built from that first argument in Exact mode. The other three Cast methods each use a
 * name from the string table, an empty signature and Default mode.
 */
using System.Runtime.CompilerServices;

#pragma warning disable 109
namespace ReflectionHelpers
{
	internal static class BindingHelpers
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ModelMethods.AttributeBuilderSource CastToExpression(object a)
		{
			return (ModelMethods.AttributeBuilderSource)MemberTables.BindingContext.FindMember(a, MemberFilters.FieldAccess.Constructor(Signatures.MethodSignature.CreateFromTypes(new ModelTypes.TypeInfo[]
			{
				GetFirstArgument(a)
			})), Bindings.BindingMode.Exact);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ModelMethods.AttributeBuilderSource CastToBinding(object a)
		{
			return (ModelMethods.AttributeBuilderSource)MemberTables.BindingContext.FindMember(a, MemberFilters.FieldAccess.iFc4lgsVNYH(Messages.StringTable.XXj41KveaYT(201876), 0, Signatures.MethodSignature.Empty, null), Bindings.BindingMode.Default);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ModelMethods.AttributeBuilderSource CastToMember(object a)
		{
			return (ModelMethods.AttributeBuilderSource)MemberTables.BindingContext.FindMember(a, MemberFilters.FieldAccess.iFc4lgsVNYH(Messages.StringTable.XXj41KveaYT(201904), 0, Signatures.MethodSignature.Empty, null), Bindings.BindingMode.Default);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ModelMethods.AttributeBuilderSource CastToCall(object a)
		{
			return (ModelMethods.AttributeBuilderSource)MemberTables.BindingContext.FindMember(a, MemberFilters.FieldAccess.iFc4lgsVNYH(Messages.StringTable.XXj41KveaYT(201942), 0, Signatures.MethodSignature.Empty, null), Bindings.BindingMode.Default);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ModelTypes.TypeInfo GetFirstArgument(object a)
		{
			// Precondition: a must be a ConstructedType with at least one type argument; otherwise
			// the cast or the index throws.
			return ((TypeResolution.ConstructedType)a).GetTypeArguments()[0];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ModelTypes.TypeInfo CallMethodOnFirstArgument(object a, object b)
		{
			return InvokeMethod(a, Wrappers.TargetHolder.GetTargetOf(GetFirstArgument(b)));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ModelTypes.TypeInfo InvokeMethod(object a, object b)
		{
			// a is cast to two types here, so the same object must be both an EmitContext and that
			// BindingContext; b becomes the single element of the type array.
			return ((ModuleCompilation.EmitContext)a).LUD45EsaD0V().mRo4KvLqH67.v0Y4hsxxReS().dGa4axsCx65((LAGbpMl7ehLMrm3ihES.BindingContext)a, new ModelTypes.TypeInfo[]
			{
				(ModelTypes.TypeInfo)b
			});
		}
	}
}
