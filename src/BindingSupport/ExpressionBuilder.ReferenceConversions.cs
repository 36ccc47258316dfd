/*
 * Decides how a value of a source type can be used where a target type is wanted. The result is
 * null for no fit, the shared Constants.OperandBase.Terminal marker for a fit when no expression
 * was given, or a node wrapping the given expression: ConvertExpression, ValueConvertExpression or
 * ExactMatch. CompareCore tries its rules in a fixed order and the first one that applies decides,
 * so moving a rule changes results. AreEquivalent runs CompareCore with no expression as a yes/no
 * test, and CompareCore calls it again for array elements and covariant generic arguments.
 */
using MemberKinds;
using ExactMatching;
using VarianceAndAddressFlags;

namespace BindingSupport
{
  internal static partial class ExpressionBuilder
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool AreEquivalent(object first, object second)
    {
      // With a null expression, every branch inside CompareCore returns either null or Terminal,
      // so any other result can only come from MatchParameterType or MatchMemberType.
      ExpressionModel.Expression2 result = CompareCore(null, first, second);
      if(result == null)
      {
        return false;
      }

      // Casting both sides to object forces a reference comparison with the shared Terminal
      // instance, bypassing any overloaded == operator.
      if((object)result != (object)Constants.OperandBase.Terminal)
      {
        throw new Configuration.ConfigurationException(Messages.StringTable.Get(44282));
      }

      return true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static ExpressionModel.Expression2 CompareCore(object expression, object source, object target)
    {
      // The source must be both a TypeInfo and a ModelMembers.ArrayNode, since it is cast to each
      // below; any other object throws InvalidCastException.
      ModelTypes.TypeInfo sourceType = (ModelTypes.TypeInfo)source;

      // First rule: an Object-coded source and a target for which IsFinalized holds always fit
      // through a conversion, before the type parameter and value type rules are reached.
      if(sourceType.TypeCode() == FieldDescriptor.FieldTypeCode.Object && TypeAnalysis.TypeHelpers.IsFinalized(target))
      {
        if(expression == null)
        {
          return Constants.OperandBase.Terminal;
        }

        return new ConvertExpression((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)target);
      }

      // MatchParameterType decides type parameter sources on its own; none of the later rules ever
      // see them.
      if(((ModelMembers.ArrayNode)source).Kind == TypeKind.TypeParameter)
      {
        return MatchParameterType(expression, source, target);
      }

      // Computed once because struct and enum targets force a ConvertExpression in three of the
      // branches below.
      bool isValueTarget = ((ModelMembers.ArrayNode)target).Kind == TypeKind.Struct || ((ModelMembers.ArrayNode)target).Kind == TypeKind.Enum;

      if(sourceType.TypeCode() == FieldDescriptor.FieldTypeCode.ValueType && isValueTarget)
      {
        if(expression == null)
        {
          return Constants.OperandBase.Terminal;
        }

        return new ConvertExpression((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)target);
      }

      // Object and Dynamic sources fit every target except by-ref and pointer ones.
      if(sourceType.TypeCode() == FieldDescriptor.FieldTypeCode.Object || sourceType.TypeCode() == FieldDescriptor.FieldTypeCode.Dynamic)
      {
        // This rejection comes before the null-expression check, so AreEquivalent also returns
        // false for these targets.
        if(((ModelTypes.TypeInfo)target).IsByRef() || ((ModelTypes.TypeInfo)target).IsPointer())
        {
          return null;
        }

        if(expression == null)
        {
          return Constants.OperandBase.Terminal;
        }

        if(isValueTarget)
        {
          return new ConvertExpression((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)target);
        }

        // A ValueNode expression gets its own conversion node, and any other expression is wrapped
        // as an ExactMatch.
        if(expression is Dynamic.Conversion.ValueNode)
        {
          return new ValueConvertExpression((Dynamic.Conversion.ValueNode)expression, (ModelTypes.TypeInfo)target);
        }

        return new ExactMatch((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)target);
      }

      // Only class sources use this rule; the target is passed to IsSubclassOf first and the
      // source second.
      if(((ModelMembers.ArrayNode)source).Kind == TypeKind.Class && ModelTypes.TypeInfo.IsSubclassOf(target, source, true))
      {
        if(expression == null)
        {
          return Constants.OperandBase.Terminal;
        }

        return new ExactMatch((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)target);
      }

      if(((ModelMembers.ArrayNode)source).Kind == TypeKind.Interface)
      {
        // An interface source fits a non-interface target, or an interface target that
        // IsAssignableFrom accepts for it.
        if(!((ModelTypes.TypeInfo)target).IsInterface() || ((ModelTypes.TypeInfo)target).IsAssignableFrom(sourceType, true))
        {
          if(expression == null)
          {
            return Constants.OperandBase.Terminal;
          }

          if(isValueTarget)
          {
            return new ConvertExpression((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)target);
          }

          return new ExactMatch((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)target);
        }

        // Any other interface target fails here, since only an array-proxy target can still be
        // accepted, and only when MatchTypes agrees.
        ArrayTypeProxies.ArrayTypeProxy targetArray = target as ArrayTypeProxies.ArrayTypeProxy;
        if(targetArray == null || !MatchTypes(source, targetArray))
        {
          return null;
        }

        if(expression == null)
        {
          return Constants.OperandBase.Terminal;
        }

        return new ExactMatch((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)target);
      }

      // For array sources, every path inside this block returns, so the later rules never see an
      // array source.
      ArrayTypeProxies.ArrayTypeProxy sourceArray = source as ArrayTypeProxies.ArrayTypeProxy;
      if(sourceArray != null)
      {
        ArrayTypeProxies.ArrayTypeProxy targetArray = target as ArrayTypeProxies.ArrayTypeProxy;
        if(targetArray != null)
        {
          // A source whose type code is Array fits any array-proxy target, whatever its rank or
          // element type.
          if(sourceType.TypeCode() == FieldDescriptor.FieldTypeCode.Array)
          {
            if(expression == null)
            {
              return Constants.OperandBase.Terminal;
            }

            return new ExactMatch((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)target);
          }

          // With different ranks, the code skips the element checks and falls through to
          // MatchArrayInterface. With equal ranks, any element mismatch returns null at once
          // instead.
          if(sourceArray.GetRank() == targetArray.GetRank())
          {
            ModelTypes.TypeInfo sourceElement = sourceArray.Inner();
            ModelTypes.TypeInfo targetElement = targetArray.Inner();

            // When both element kinds carry the ByRefLike bit, only a source element for which
            // IsByRefLike holds is rejected. Otherwise the source element must be a reference
            // type.
            if((((ModelMembers.ArrayNode)sourceElement).Kind & targetElement.Kind & TypeKind.ByRefLike) == TypeKind.ByRefLike)
            {
              if(ModelTypes.TypeInfo.IsByRefLike(sourceElement))
              {
                return null;
              }
            }
            else if(!ModelTypes.TypeInfo.IsReferenceType(sourceElement))
            {
              return null;
            }

            // Example: for rank-1 arrays of string and object, both elements are reference types,
            // so the recursive AreEquivalent(string, object) alone decides the fit.
            if(!ModelTypes.TypeInfo.IsReferenceType(targetElement) || !AreEquivalent(sourceElement, targetElement))
            {
              return null;
            }

            if(expression == null)
            {
              return Constants.OperandBase.Terminal;
            }

            return new ExactMatch((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)target);
          }
        }

        // Reached for non-array targets and rank mismatches; the source fits only when
        // MatchArrayInterface accepts it against the target.
        if(!MatchArrayInterface(sourceArray, target, true))
        {
          return null;
        }

        if(expression == null)
        {
          return Constants.OperandBase.Terminal;
        }

        return new ExactMatch((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)target);
      }

      // An abstract target fits a non-interface source when the source's IsAssignableFrom does not
      // accept the target.
      if(((ModelTypes.TypeInfo)target).IsAbstract() && !sourceType.IsInterface() && !sourceType.IsAssignableFrom((ModelTypes.TypeInfo)target, true))
      {
        if(expression == null)
        {
          return Constants.OperandBase.Terminal;
        }

        return new ExactMatch((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)target);
      }

      // A Nullable-coded source fits any generic target, with no check of its type arguments.
      if(sourceType.TypeCode() == FieldDescriptor.FieldTypeCode.Nullable && ((ModelTypes.TypeInfo)target).IsGenericType())
      {
        if(expression == null)
        {
          return Constants.OperandBase.Terminal;
        }

        return new ExactMatch((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)target);
      }

      // Both types must share the same generic definition instance; each type argument is then
      // checked against its parameter's variance.
      if(sourceType.IsGenericType() && ((ModelTypes.TypeInfo)target).IsGenericType() && (object)sourceType.GetGenericDefinition() == (object)((ModelTypes.TypeInfo)target).GetGenericDefinition())
      {
        TreeModel.TreeNode[] parameters = sourceType.GetGenericDefinition().GetParameters();
        ModelTypes.TypeInfo[] sourceArguments = sourceType.GetGenericArguments();
        ModelTypes.TypeInfo[] targetArguments = ((ModelTypes.TypeInfo)target).GetGenericArguments();

        int index;
        for(index = 0; index < parameters.Length; index++)
        {
          // Identical arguments pass whatever the parameter's variance, so an invariant parameter
          // only ends the loop when its arguments differ.
          if(StructuralComparers.ArrayEquality.TypesEqual(sourceArguments[index], targetArguments[index]))
          {
            continue;
          }

          // A parameter whose Owner() equals EmitFlags.Covariant passes if either AreEquivalent2
          // or AreEquivalent accepts its pair of arguments.
          if(parameters[index].Owner() == EmitFlags.Covariant)
          {
            if(AreEquivalent2(sourceArguments[index], targetArguments[index]) || AreEquivalent(sourceArguments[index], targetArguments[index]))
            {
              continue;
            }
          }
          else if(parameters[index].Owner() == EmitFlags.Contravariant && ModelTypes.TypeInfo.IsReferenceType(sourceArguments[index]) && ModelTypes.TypeInfo.IsReferenceType(targetArguments[index]))
          {
            continue;
          }

          break;
        }

        // Example: with two parameters, if the second fails, the loop breaks at index 1, which is
        // not 2, so control falls through to the member rule instead of returning null.
        if(index == parameters.Length)
        {
          if(expression == null)
          {
            return Constants.OperandBase.Terminal;
          }

          return new ExactMatch((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)target);
        }
      }

      // Only TreeNode targets reach the member-based rule; any other target that got this far does
      // not fit.
      TreeModel.TreeNode targetNode = target as TreeModel.TreeNode;
      if(targetNode == null)
      {
        return null;
      }

      return MatchMemberType(expression, source, targetNode);
    }
  }
}
