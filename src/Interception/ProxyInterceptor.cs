/*
 * An expression node that dispatches an operator on a receiver expression. GetMethods resolves the
 * candidates again through the stored call context, using the operator name and the operand's
 * argument count. RewriteNode binds the receiver and puts it first in the argument list. It then
 * runs the base rewrite with this node as the default visitor and restores the call context
 * afterwards. As a visitor, it rejects every conversion and applicability check and turns each
 * mismatch into a string-operator error.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Interception {
	internal partial class ProxyInterceptor
		: MethodGroups.ExpressionNode
		, OverloadResolution.CollectionNode.IExpressionVisitor
	{
		/// <summary>
		/// GetMethods overwrites this field. RewriteNode saves it and restores it so that anything
		/// resolved during a rewrite is not kept.
		/// </summary>
		private MethodDispatch.CallContext callContext;
		public ExpressionModel.Expression2 CurrentNode;
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public override bool CanIntercept() { return true; }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IList<ModelMembers.ArrayNode> GetMethods(ModelTypes.TypeInfo type) {
			// Without a context there is nothing to resolve, so null stands for "no candidates".
			if (callContext == null) {
				return null;
			}

			// Without an Operand the call is resolved with zero arguments. An operand reporting 2
			// arguments resolves with 2.
			int dividerNthOccurrence = 0;
			if (Operand != null) {
				dividerNthOccurrence = Operand.GetCount();
			}

			// The field is replaced by the result. If ResolveCall returns null, later calls also
			// return null until RewriteNode restores the saved context.
			callContext = callContext.Container.ResolveCall(callContext.GetTarget(), GetOperatorName(), dividerNthOccurrence, callContext.GetPosition());

			if (callContext == null) {
				return null;
			}

			// Builds a new list. Cast throws InvalidCastException if any element is not an
			// ArrayNode.
			return callContext.Methods.Cast<ModelMembers.ArrayNode>().ToList();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ValuesEqual(object left, object right) {
			// Reference equality, which is also true when both are null. The tests after it run
			// from cheapest to broadest.
			if (left == right) {
				return true;
			} else if (StructuralComparers.ArrayEquality.TypesEqual(left, right)) {
				return true;
			} else if (BindingSupport.ExpressionBuilder.AreEquivalent(left, right, false)) {
				return true;
			}

			// Last resort: the values count as equal when a conversion between them is found.
			return null != BindingSupport.ExpressionBuilder.FindConversion(null, left, right);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void EmitTrace(Data.Options.OptionSet options, LookupModes.AccessSite info) {
			// Always reports error 8093 and produces no output.
			options.GetSiblingCursor().ReportError(8093, info.GetLocation(), "Not Implemented");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override MethodGroups.ExpressionNode CreateChild(Data.Options.OptionSet options) { return null; }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override MethodGroups.ExpressionNode RewriteNode(Data.Options.OptionSet options, ref Compilation.NodeList arguments,
		                                                        OverloadResolution.CollectionNode.IExpressionVisitor visitor,
		                                                        OverloadResolution.CollectionNode.ResolutionFlags mode) {
			MethodDispatch.CallContext savedContext = null;

			// A new list is created so the receiver always has a place to go.
			if (arguments == null) {
				arguments = new Compilation.NodeList(1);
			}

			// If binding fails, the method returns before the argument list is touched.
			CurrentNode = CurrentNode.Bind(options);

			if (CurrentNode == null) {
				return null;
			}

			savedContext = callContext;
			Ast.ListItem.ArgumentKind kind = IsByReference()
				? Ast.ListItem.ArgumentKind.InstanceByReference
				: Ast.ListItem.ArgumentKind.Instance;
			// The receiver goes in slot 0. It is marked by-reference when IsByReference is true.
			arguments.InsertAt(0, new Ast.ListItem(CurrentNode, kind));

            // When no visitor is given, this node's explicit interface methods handle conversions
            // and mismatches.
            var result = base.RewriteNode(options, ref arguments, visitor ?? this, mode);
            
            // Restored before result is checked, so both return paths leave the pre-rewrite
            // context.
            callContext = savedContext;

            if(result == null) {
                // Removes the inserted receiver so the caller's list is as it was before.
                arguments.RemoveAt(0);
                return null;
            }

            MemberExpressions.Comparer comparer = (object)CurrentNode as MemberExpressions.Comparer;

			if (comparer != null) {
				comparer.Prepare(options, null);
				Components.ComponentBase component = (object)comparer as Components.ComponentBase;
				if (component != null) {
					component.GetTarget().MarkUsed();
				}
			}

			// Clears the cached value so it is worked out again after the rewrite.
			CachedValue = null;
			return this;
        }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool OverloadResolution.CollectionNode.IExpressionVisitor.AmbiguousCandidates(Data.Options.OptionSet options, ModelMembers.ArrayNode source,
		                                                                      ModelMembers.ArrayNode destination) { return false; }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool OverloadResolution.CollectionNode.IExpressionVisitor.ArgumentMismatch(Data.Options.OptionSet options, ModelMembers.ArrayNode method, Ast.ListItem argument, int reason) {
			options.GetSiblingCursor().MarkUsed(method);

			// A nonzero reason gives error 1928. Zero gives 1929, which also names the method's
			// return value type.
			if (reason != 0) {
				options.GetSiblingCursor().ReportErrorFormat(1928, Location, "The String Operator Is Not Defined", new string[]{DeclaringType.GetName(), GetOperatorName(), method.GetName()});
			} else {
				options.GetSiblingCursor().ReportErrorFormat(1929, Location, "The Type Expected For String Operator Is Not Suitable", new string[]{DeclaringType.GetName(), GetOperatorName(), method.GetName(), ((ModelMethods.AttributeBuilderSource)(object)method).GetReturnInfo().GetValueType().GetName()});
			}
			// Returning true means the mismatch has been reported.
			return true;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool OverloadResolution.CollectionNode.IExpressionVisitor.NoArgumentMatch(Data.Options.OptionSet options, ModelMembers.ArrayNode method) { return false; }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool OverloadResolution.CollectionNode.IExpressionVisitor.TypeInferenceFailed(Data.Options.OptionSet options, ModelMembers.ArrayNode method) { return false; }
	}
}
