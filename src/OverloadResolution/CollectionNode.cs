/*
 * Chooses among the candidate members of one name the one that a list of arguments fits
 * (overload resolution). A candidate is applicable when it takes as many parameters as there are
 * arguments (or more, all optional, which take their default values) and every argument converts
 * implicitly to its parameter's type, a ref or out argument being of exactly the type its
 * by-reference parameter refers to (a generic method's type arguments are first inferred from the
 * arguments, FieldLayouts.ObjectLayout); an exact candidate (every argument already of its
 * parameter's type) wins, otherwise the single applicable one, or the one whose parameter types
 * are the more specific, does. A params method also takes its trailing arguments as the elements
 * of its array (the expanded form).
 * Failures go to the caller's IExpressionVisitor, which may report them itself; what it declines
 * is reported here. The chosen candidate's arguments are converted to its parameter types.
 */
using System.Collections.Generic;
using Ast;
using Compilation;
using Context;
using Data.Options;
using ModelTypes;
using ModelMembers;
namespace OverloadResolution
{
	public class CollectionNode
	{
		[System.Flags]
		public enum ResolutionFlags
		{
			None = 0,
			DelegateInvoke = 1,
			ProbingOnly = 1 << 1,
			Covariant = 1 << 2,
			NoBaseMembers = 1 << 3,
			BaseMembersIncluded = 1 << 4,
			rTq3jqSFlA = 1 << 5
		}

		// Receives resolution failures; each method returns true when it has reported the failure.
		public interface IExpressionVisitor
		{
			bool AmbiguousCandidates(OptionSet options, ArrayNode best, ArrayNode ambiguous);

			bool ArgumentMismatch(OptionSet options, ArrayNode best, ListItem argument, int index);

			bool NoArgumentMatch(OptionSet options, ArrayNode best);

			bool TypeInferenceFailed(OptionSet options, ArrayNode best);
		}

		// Filters candidates by the instance they are called on.
		public interface IPredicate
		{
			bool Matches(OptionSet options, ArrayNode member);
		}

		private readonly IList<ArrayNode> candidates;

		private readonly ResolutionFlags mode;

		private readonly SourceLocation location;

		public IExpressionVisitor Handler;

		public IPredicate InstanceQualifier;

		private bool allowsMissing;

		public CollectionNode(IList<ArrayNode> candidates, ResolutionFlags mode, SourceLocation location)
		{
			this.candidates = candidates;
			this.mode = mode;
			this.location = location;
		}

		// The value passed for an omitted optional parameter: the default of its type (the zero of
		// a primitive or enum, null otherwise).
		public static ExpressionModel.Expression2 CreateParameter(OptionSet options, string parameterName, TypeInfo parameterType, SourceLocation location)
		{
			return (CodeWrapping.CallEmitter.WrapValue(parameterType, location) ?? ExpressionModel.NodeFactory.Create(parameterType, location)).Resolve(options);
		}

		// True when the best candidate takes dynamic arguments, so binding happens at run time.
		public bool AllowsMissing()
		{
			return allowsMissing;
		}

		public ArrayNode Resolve(OptionSet options, ref NodeList arguments)
		{
			return ResolveOverload<ArrayNode>(options, ref arguments);
		}

		public T BindArguments<T>(OptionSet options, ref NodeList arguments) where T : ArrayNode
		{
			return ResolveOverload<T>(options, ref arguments);
		}

		public T ResolveOverload<T>(OptionSet options, ref NodeList arguments) where T : ArrayNode
		{
			int count = arguments == null ? 0 : arguments.Count;
			T best = null;
			T ambiguous = null;
			T firstOfArity = null;
			bool bestExact = false;
			bool bestOmits = false;
			TypeInfo[] bestTypes = null;
			bool bestExpanded = false;
			foreach (ArrayNode member in candidates)
			{
				T candidate = member as T;
				if (candidate == null || (InstanceQualifier != null && !InstanceQualifier.Matches(options, candidate)))
				{
					continue;
				}
				// An override takes no part: the method it overrides, found on the base type,
				// stands for it (the call dispatches to it).
				if ((candidate.GetModifiers() & ModifierFlags.ModifierFlags.OVERRIDE) != 0 && candidates.Count > 1)
				{
					continue;
				}
				TypeInfo[] types = GetParameterTypes(candidate);
				if (types == null || types.Length != count && (types.Length < count || GetOmitted(candidate, count) == null) && !CanExpand(candidate, types, count))
				{
					continue;
				}
				// A generic method takes the type arguments inferred from the arguments; it is not
				// applicable when they cannot be inferred.
				ModelMethods.AttributeBuilderSource generic = candidate as ModelMethods.AttributeBuilderSource;
				if (generic != null && generic.GetTypeArguments() == null && generic.GetParameterTypes().Length > 0)
				{
					TypeInfo[] inferred = new FieldLayouts.ObjectLayout(arguments).BuildLayout(options, generic);
					if (inferred == null || System.Array.IndexOf(inferred, null) >= 0)
					{
						continue;
					}
					candidate = (T)(ArrayNode)generic.MakeGeneric(options, inferred);
					types = GetParameterTypes(candidate);
				}
				if (firstOfArity == null)
				{
					firstOfArity = candidate;
				}
				// A params method the arguments do not fit as written takes them in its expanded
				// form: the trailing arguments become the elements of the array.
				bool exact = false;
				bool expanded = false;
				if (!(types.Length == count || types.Length > count && GetOmitted(candidate, count) != null) || !IsApplicable(options, arguments, types, out exact))
				{
					if (!CanExpand(candidate, types, count) || !IsApplicable(options, arguments, types = Expand(types, count), out exact))
					{
						continue;
					}
					exact = false;
					expanded = true;
				}
				// Between candidates that fit alike, one that needs no default values and one taken
				// as written (not expanded) win, then the one whose parameter types are the more
				// specific.
				bool omits = types.Length != count || expanded;
				if (best == null || (exact && !bestExact) || (exact == bestExact && bestOmits && !omits)
					|| (exact == bestExact && omits == bestOmits && IsBetter(types, bestTypes, count)))
				{
					best = candidate;
					bestTypes = types;
					bestExpanded = expanded;
					bestExact = exact;
					bestOmits = omits;
					ambiguous = null;
				}
				else if (exact == bestExact && omits == bestOmits && !IsBetter(bestTypes, types, count))
				{
					ambiguous = candidate;
				}
			}
			bool probing = (mode & ResolutionFlags.ProbingOnly) != 0;
			if (best == null)
			{
				if (!probing)
				{
					ReportNoMatch(options, firstOfArity, arguments);
				}
				return null;
			}
			if (ambiguous != null && !probing && (Handler == null || !Handler.AmbiguousCandidates(options, best, ambiguous)))
			{
				options.GetSiblingCursor().Report(121, location, "{0} {1}", best.Describe(), ambiguous.Describe());
			}
			if (!probing)
			{
				TypeInfo[] types = bestTypes;
				System.Reflection.ParameterInfo[] omitted = types.Length > count ? GetOmitted(best, count) : null;
				if (omitted != null)
				{
					// The omitted optional parameters take their default values.
					if (arguments == null)
					{
						arguments = new NodeList(types.Length);
					}
					for (int i = count; i < types.Length; i++)
					{
						arguments.Add(new ListItem(DefaultArgument(options, omitted[i], types[i])));
					}
				}
				for (int i = 0; i < count; i++)
				{
					if (arguments[i].Type != null && arguments[i].Type.IsDynamic())
					{
						allowsMissing = true;
						continue;
					}
					if (!IsByReference(arguments[i]))
					{
						arguments[i].Expr = BindingSupport.ExpressionBuilder.Convert(options, arguments[i].Expr, types[i], location);
					}
				}
				if (bestExpanded)
				{
					arguments = Pack(options, arguments, GetParameterTypes(best), count);
				}
			}
			return best;
		}

		// Whether member has a params array that count arguments can fill in the expanded form.
		private static bool CanExpand(ArrayNode member, TypeInfo[] types, int count)
		{
			ModelMethods.AttributeBuilderSource method = member as ModelMethods.AttributeBuilderSource;
			return method != null && method.GetParameters() != null && method.GetParameters().HasParams() && types.Length > 0 && count >= types.Length - 1 && types[types.Length - 1].IsArray();
		}

		// The parameter types of the expanded form: the element type of the params array for each
		// argument from its place on.
		private static TypeInfo[] Expand(TypeInfo[] types, int count)
		{
			TypeInfo[] expanded = new TypeInfo[count];
			System.Array.Copy(types, expanded, types.Length - 1);
			for (int i = types.Length - 1; i < count; i++)
			{
				expanded[i] = types[types.Length - 1].GetElementType();
			}
			return expanded;
		}

		// The arguments with those from the params array's place on gathered into a new array.
		private NodeList Pack(OptionSet options, NodeList arguments, TypeInfo[] types, int count)
		{
			int last = types.Length - 1;
			Blocks.CompiledBlock elements = new Blocks.CompiledBlock(count - last, location);
			NodeList packed = new NodeList(types.Length);
			for (int i = 0; i < count; i++)
			{
				if (i < last)
				{
					packed.Add(arguments[i]);
				}
				else
				{
					elements.Add(arguments[i].Expr);
				}
			}
			packed.Add(new ListItem(new Calls.CallNode(new Rewriting.PassthroughNode(types[last].GetElementType(), location), elements, location).Resolve(options)));
			return packed;
		}

		// The parameters of an imported member called with count arguments when every parameter
		// after them is optional; null otherwise.
		private static System.Reflection.ParameterInfo[] GetOmitted(ArrayNode member, int count)
		{
			ModelMethods.AttributeBuilderSource method = member as ModelMethods.AttributeBuilderSource;
			System.Reflection.MethodBase info = method == null ? null : method.GetMethodBase();
			if (info == null || info.IsGenericMethodDefinition || info is System.Reflection.Emit.MethodBuilder || info is System.Reflection.Emit.ConstructorBuilder)
			{
				return null;
			}
			System.Reflection.ParameterInfo[] parameters = info.GetParameters();
			for (int i = count; i < parameters.Length; i++)
			{
				if (!parameters[i].IsOptional)
				{
					return null;
				}
			}
			return parameters;
		}

		// The value an omitted optional parameter takes: its declared default, or the default of
		// its type when it declares none.
		private ExpressionModel.Expression2 DefaultArgument(OptionSet options, System.Reflection.ParameterInfo parameter, TypeInfo type)
		{
			object value = parameter.RawDefaultValue;
			if (value == null || value is System.DBNull || value is System.Reflection.Missing)
			{
				return CreateParameter(options, parameter.Name, type, location);
			}
			Dynamic.Conversion.ValueNode constant = Dynamic.Conversion.ValueNode.CreateNodeFromValue(type, value, location);
			if (constant == null && type.IsEnum())
			{
				TypeInfo underlying = BindingSupport.ExpressionBuilder.GetEnumUnderlyingType(options, type);
				constant = underlying == null ? null : Dynamic.Conversion.ValueNode.CreateNodeFromValue(underlying, value, location);
				return constant == null ? CreateParameter(options, parameter.Name, type, location) : BindingSupport.ExpressionBuilder.EmitConversion(options, constant, type, location);
			}
			return constant ?? CreateParameter(options, parameter.Name, type, location);
		}

		private static bool IsApplicable(OptionSet options, NodeList arguments, TypeInfo[] types, out bool exact)
		{
			exact = true;
			for (int i = 0; i < (arguments == null ? 0 : arguments.Count); i++)
			{
				ListItem argument = arguments[i];
				// A ref or out argument goes to a by-reference parameter of exactly its type.
				if (IsByReference(argument) || types[i].IsByRef())
				{
					if (!IsByReference(argument) || !types[i].IsByRef() || (object)argument.Type != (object)types[i].GetElementType())
					{
						return false;
					}
					continue;
				}
				if ((object)argument.Type == (object)types[i])
				{
					continue;
				}
				exact = false;
				if (!BindingSupport.ExpressionBuilder.CanConvertTo(options, argument.Expr, types[i]))
				{
					return false;
				}
			}
			return true;
		}

		// Whether parameter types first are better for the arguments than second: none of them
		// less specific and one more specific (it converts implicitly to the other, not back).
		private static bool IsBetter(TypeInfo[] first, TypeInfo[] second, int count)
		{
			bool better = false;
			for (int i = 0; i < count; i++)
			{
				if ((object)first[i] == (object)second[i])
				{
					continue;
				}
				bool toSecond = BindingSupport.ExpressionBuilder.IsImplicitlyConvertible(first[i], second[i]);
				bool toFirst = BindingSupport.ExpressionBuilder.IsImplicitlyConvertible(second[i], first[i]);
				if (!toSecond && !toFirst)
				{
					// Of two integral types neither converts to, the signed one is the better.
					toSecond = IsSigned(first[i]) && IsUnsigned(second[i]);
					toFirst = IsSigned(second[i]) && IsUnsigned(first[i]);
				}
				if (toSecond == toFirst)
				{
					return false;
				}
				if (toFirst)
				{
					return false;
				}
				better = true;
			}
			return better;
		}

		private static bool IsSigned(TypeInfo type)
		{
			FieldDescriptor.FieldTypeCode code = type.TypeCode();
			return code == FieldDescriptor.FieldTypeCode.SByte || code == FieldDescriptor.FieldTypeCode.Int16 || code == FieldDescriptor.FieldTypeCode.Int32 || code == FieldDescriptor.FieldTypeCode.Int64;
		}

		private static bool IsUnsigned(TypeInfo type)
		{
			FieldDescriptor.FieldTypeCode code = type.TypeCode();
			return code == FieldDescriptor.FieldTypeCode.Byte || code == FieldDescriptor.FieldTypeCode.UInt16 || code == FieldDescriptor.FieldTypeCode.UInt32 || code == FieldDescriptor.FieldTypeCode.UInt64;
		}

		private static bool IsByReference(ListItem argument)
		{
			return argument.Kind == ListItem.ArgumentKind.Ref || argument.Kind == ListItem.ArgumentKind.Out;
		}

		// The handler hears which argument of the nearest candidate failed; a missing one gets the
		// generic report with the member's description.
		private void ReportNoMatch(OptionSet options, ArrayNode nearest, NodeList arguments)
		{
			if (nearest != null)
			{
				TypeInfo[] types = GetParameterTypes(nearest);
				for (int i = 0; i < types.Length && i < (arguments == null ? 0 : arguments.Count); i++)
				{
					if (IsByReference(arguments[i]) ? !types[i].IsByRef() || (object)arguments[i].Type != (object)types[i].GetElementType() : !BindingSupport.ExpressionBuilder.CanConvertTo(options, arguments[i].Expr, types[i]))
					{
						if (Handler == null || !Handler.ArgumentMismatch(options, nearest, arguments[i], i))
						{
							options.GetSiblingCursor().Report(1503, arguments[i].Expr.GetLocation(), "{0}", nearest.Describe());
						}
						return;
					}
				}
			}
			ArrayNode first = candidates.Count > 0 ? candidates[0] : null;
			if (Handler == null || !Handler.NoArgumentMatch(options, first))
			{
				options.GetSiblingCursor().Report(1501, location, "{0}", first == null ? string.Empty : first.Describe());
			}
		}

		private static TypeInfo[] GetParameterTypes(ArrayNode member)
		{
			ModelMethods.AttributeBuilderSource method = member as ModelMethods.AttributeBuilderSource;
			if (method != null)
			{
				return method.GetParameters().GetTypes();
			}
			return member.Flags() == 0 ? new TypeInfo[0] : null;
		}
	}
}
