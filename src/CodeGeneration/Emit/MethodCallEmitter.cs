/*
 * Emits the IL for one method call in runtime-compiled console code. MethodCallEmitter.EmitCore
 * picks call or callvirt, then loads the receiver through ArgumentLoader. The receiver can go by
 * value, by address or behind a null check. EmitCore then emits the arguments, a constrained
 * prefix where needed, the call itself, and a pop for an unused result. A failed null check jumps
 * to the end label of writer.CurrentBranch(), a BranchState, after pushing a fallback value. The
 * receiver field is overwritten on each call, so chained calls reuse the saved copy.
 */
using System;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using ArgumentEmission;
using ByRefTypeProxies;
using CodeGeneration.Emit;
using Compilation;
using Context;
using ModelTypes;
using Emit.Expressions;
using ExpressionWrappers;
using Flags;
using ModelMethods;
using ExpressionModel;
using TypeCheckSamples;
using ILWriting;
using Binding;
using VarianceAndAddressFlags;
using AddressableValues;
using Generics;
using ParameterArrays;

namespace CodeGeneration.Emit
{
	/// <summary>
	/// Branch state that ArgumentLoader reads when a null check fails: control jumps to the end
	/// label, and unless enabled a default of Type is pushed first so both paths leave the same
	/// stack.
	/// </summary>
	public class BranchState
	{
		/// <summary>
		/// When true, the null path pushes no fallback value before jumping.
		/// </summary>
		private bool enabled;

		private Label endLabel;

		/// <summary>
		/// Result type of the guarded expression; it chooses the fallback: a NodeFactory default
		/// for value-like types, otherwise null, followed by unbox.any for a generic parameter.
		/// </summary>
		private TypeInfo type;

		public BranchState(TypeInfo type, Label endLabel)
		{
			this.type = type;
			this.endLabel = endLabel;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public bool IsEnabled()
		{
			return enabled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public void SetEnabled(bool value)
		{
			enabled = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public Label GetEndLabel()
		{
			return endLabel;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		private void SetEndLabel(Label value)
		{
			endLabel = value;
		}

		public TypeInfo Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return type;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				type = value;
			}
		}
	}
}
namespace CallEmission
{
	internal struct MethodCallEmitter
	{
		/// <summary>
		/// Object the call is made on; EmitCore replaces it with the saved copy (or null) so a
		/// following call can chain on it.
		/// </summary>
		public Expression2 receiver;

		/// <summary>
		/// When set, the receiver is duplicated so a copy outlives the call.
		/// </summary>
		public bool needsResult;

		/// <summary>
		/// When set, receiver and arguments are not emitted here, and combining it with a boxed
		/// receiver throws NotSupportedException.
		/// </summary>
		public bool isExternalCall;

		public bool hasBoxedReceiver;

		/// <summary>
		/// Passed to ArgumentLoader.EmitLoad as its nullCheck flag, and chooses EmitLoad over
		/// EmitStore for a boxed receiver with no arguments.
		/// </summary>
		public bool tailPrefix;

		/// <summary>
		/// Result of emitting the filtered arguments; when non-null the receiver is reloaded before
		/// it is emitted.
		/// </summary>
		public NodeList pendingHandler;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Emit(ILWriter writer, AttributeBuilderSource method, NodeList arguments, SourceLocation location)
		{
			EmitCore(writer, method, arguments, false, location);
		}

		/// <summary>
		/// Same as Emit but drops a non-void return value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EmitTail(ILWriter writer, AttributeBuilderSource method, NodeList arguments, SourceLocation location)
		{
			EmitCore(writer, method, arguments, true, location);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EmitCore(ILWriter writer, AttributeBuilderSource method, NodeList arguments, bool discardResult = false, SourceLocation? location = null)
		{
			Expression2 nextReceiver = null;
			// Computed at most once; once true it stays true for later calls.
			if (!hasBoxedReceiver && writer.HasFlag(BitFlags.EmitFlag.Callvirt))
			{
				hasBoxedReceiver = arguments?.AnyItemMatches() ?? false;
				if (hasBoxedReceiver && isExternalCall)
				{
					throw new NotSupportedException();
				}
			}
			OpCode opcode;
			Binder temp = null;
			if (method.IsStatic())
			{
				opcode = OpCodes.Call;
			}
			else
			{
				opcode = ((!UsesCallvirt(receiver, method)) ? OpCodes.Call : OpCodes.Callvirt);
				if (hasBoxedReceiver)
				{
					nextReceiver = receiver.Analyze(writer);
					// The analyzed receiver is kept as nextReceiver so it can be reloaded after
					// the arguments.
					ArgumentLoader loader = new ArgumentLoader(nextReceiver, NeedsAddress(nextReceiver, opcode, method.GetDeclaringType()));
					if (arguments == null)
					{
						if (tailPrefix)
						{
							loader.EmitLoad(writer, true);
						}
						else
						{
							loader.EmitStore(writer, true);
						}
					}
				}
				else if (!isExternalCall)
				{
					ArgumentLoader loader = new ArgumentLoader(receiver, NeedsAddress(receiver, opcode, method.GetDeclaringType()));
					loader.EmitLoad(writer, tailPrefix);
					if (needsResult)
					{
						writer.Emit(OpCodes.Dup);
						// Dup leaves two receiver copies; with arguments, the top copy is stored
						// in a temporary so it can be reloaded later and then freed.
						if (arguments != null && arguments.Count != 0)
						{
							temp = new Binder(loader.ResolveType(writer));
							temp.Store(writer);
							nextReceiver = temp;
						}
					}
				}
			}
			if (arguments != null && !isExternalCall)
			{
				pendingHandler = arguments.EmitFiltered(writer, needsResult, hasBoxedReceiver);
				if (pendingHandler != null)
				{
					if (nextReceiver != null)
					{
						ArgumentLoader reloader = new ArgumentLoader(nextReceiver, NeedsAddress(nextReceiver, opcode, method.GetDeclaringType()));
						reloader.EmitLoad(writer, tailPrefix);
						if (temp != null)
						{
							temp.Free(writer);
						}
					}
					pendingHandler.Emit(writer);
				}
			}
			// Callvirt through a value type or generic parameter needs the constrained prefix,
			// which works on the receiver address that NeedsAddress requests for these types.
			if (opcode == OpCodes.Callvirt && (receiver.Type.IsGenericParameter() || receiver.Type.IsValueType()))
			{
				writer.EmitType(OpCodes.Constrained, receiver.Type);
			}
			if (location.HasValue)
			{
				writer.MarkLocation(location.Value);
			}
			// Set before the call is written; null when no copy was kept, so a later chained call
			// has no receiver.
			receiver = nextReceiver;
			// Params-array methods are emitted as a varargs call whose extra types come from the
			// last argument.
			if (method.GetParameters().HasParamArray())
			{
				Type[] types = GetParamArrayTypes(method, arguments);
				writer.EmitVarargsCall(opcode, method, types);
			}
			else
			{
				writer.EmitCall(opcode, method);
			}
			if (discardResult && method.GetReturnType().Kind != MemberKinds.TypeKind.Void)
			{
				writer.Emit(OpCodes.Pop);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Type[] GetParamArrayTypes(AttributeBuilderSource method, NodeList arguments)
		{
			ParameterLists.ContextHandle parameters = method.GetParameters();
			// With three parameters, arguments[2] must be a ParameterArraySource, or the cast
			// throws.
			ParameterArraySource paramArray = (ParameterArraySource)(object)arguments[parameters.Count() - 1].Expr;
			return paramArray.GetArgumentTypes();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool UsesCallvirt(Expression2 target, AttributeBuilderSource method)
		{
			TypeInfo declaringType = method.GetDeclaringType();
			if (declaringType.IsStruct())
			{
				return false;
			}
			if (declaringType.IsSealed() && Expression2.IsNeverNull(target))
			{
				return false;
			}
			if (target is ExpressionEmitter)
			{
				return false;
			}
			if (method.IsVirtual())
			{
				return true;
			}
			if (!Expression2.IsNeverNull(target))
			{
				return true;
			}
			return target.Type.IsGenericParameter();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool NeedsAddress(Expression2 target, OpCode opcode, TypeInfo declaringType)
		{
			TypeInfo targetType = target.Type;
			if (targetType.IsValueType())
			{
				if (opcode == OpCodes.Callvirt)
				{
					return true;
				}
				if (opcode == OpCodes.Call && declaringType.IsStruct())
				{
					return true;
				}
			}
			if (targetType.IsGenericParameter())
			{
				return true;
			}
			return declaringType.IsValueLike();
		}
	}
}
namespace ArgumentEmission
{
	/// <summary>
	/// Pushes a call receiver by value or by address, optionally guarded by a null check.
	/// </summary>
	internal struct ArgumentLoader
	{
		private readonly Expression2 receiver;

		private readonly bool byAddress;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ArgumentLoader(Expression2 receiver, bool byAddress)
		{
			this.receiver = receiver;
			this.byAddress = byAddress;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EmitLoad(ILWriter writer, bool nullCheck)
		{
			// A receiver known never to be null skips the check entirely.
			if (nullCheck && Expression2.IsNeverNull(receiver))
			{
				nullCheck = false;
			}
			Label notNullLabel;
			ExpressionWrapper wrapper;
			if (nullCheck)
			{
				notNullLabel = writer.DefineLabel();
				wrapper = receiver as ExpressionWrapper;
			}
			else
			{
				notNullLabel = default(Label);
				wrapper = null;
			}
			BoxingSite site = null;
			bool duplicated = false;
			if (wrapper != null)
			{
				wrapper.EmitChain(writer);
				wrapper.EmitWithCache(writer);
				writer.EmitBranch(OpCodes.Brtrue_S, notNullLabel);
			}
			else
			{
				// Binder and GenericParamRef receivers are tested directly; others are spilled to
				// an address, duplicated, and the value read back through it for the test.
				if (nullCheck && byAddress)
				{
					site = receiver as GenericParamRef;
					if (site == null)
					{
						site = receiver as Binder;
					}
					if (site != null)
					{
						receiver.Emit(writer);
					}
					else
					{
						EmitStore(writer, false);
						writer.Emit(OpCodes.Dup);
						writer.EmitLoadIndirect(receiver.Type);
						duplicated = true;
					}
				}
				else
				{
					EmitStore(writer, !nullCheck);
					if (nullCheck)
					{
						// Non-reference receivers are duplicated so a copy survives the brtrue
						// that consumes the tested one.
						duplicated = !TypeKindChecks.IsReferenceKind(receiver);
						if (duplicated)
						{
							writer.Emit(OpCodes.Dup);
						}
					}
				}
				if (nullCheck)
				{
					// A type parameter is boxed so brtrue tests a reference.
					if (receiver.Type.Kind == MemberKinds.TypeKind.TypeParameter)
					{
						writer.EmitType(OpCodes.Box, receiver.Type);
					}
					writer.EmitBranch(OpCodes.Brtrue_S, notNullLabel);
					// On the null path the surviving duplicate is popped before the fallback is
					// pushed.
					if (duplicated)
					{
						writer.Emit(OpCodes.Pop);
					}
				}
			}
			if (!nullCheck)
			{
				return;
			}
			if (!writer.CurrentBranch().IsEnabled())
			{
				TypeInfo resultType = writer.CurrentBranch().Type;
				if (resultType.IsValueLike())
				{
					NodeFactory.Create(resultType, SourceLocation.None).Emit(writer);
				}
				else
				{
					writer.EmitNull();
					if (resultType.IsGenericParameter())
					{
						writer.EmitType(OpCodes.Unbox_Any, resultType);
					}
				}
			}
			writer.EmitBranch(OpCodes.Br, writer.CurrentBranch().GetEndLabel());
			writer.MarkLabel(notNullLabel);
			// The non-null path pushes the receiver again: the site address, the wrapper value
			// spilled to a local for an address, or the receiver unless its duplicate is already
			// on the stack.
			if (site != null)
			{
				site.EmitWithTarget(writer, EmitFlags.Address);
			}
			else if (wrapper != null)
			{
				wrapper.Emit(writer);
				if (byAddress)
				{
					LocalBuilder local = writer.DeclareLocal(wrapper.Type);
					writer.EmitLocal(OpCodes.Stloc, local);
					writer.EmitLocal(OpCodes.Ldloca, local);
					writer.RegisterTemporary(local, wrapper.Type);
				}
			}
			else if (!duplicated)
			{
				receiver.Emit(writer);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EmitStore(ILWriter writer, bool box)
		{
			TypeInfo type = receiver.Type;
			if (byAddress)
			{
				BoxingSite site = receiver as BoxingSite;
				if (site != null)
				{
					site.EmitWithTarget(writer, EmitFlags.Address);
					return;
				}
				Binder temp = new Binder(type);
				receiver.Emit(writer);
				temp.Store(writer);
				temp.EmitWithTarget(writer, EmitFlags.Address);
				return;
			}
			receiver.Emit(writer);
			if (box && TypeKindChecks.IsNamedValueType(receiver))
			{
				writer.EmitType(OpCodes.Box, type);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TypeInfo ResolveType(ILWriter writer)
		{
			TypeInfo type = receiver.Type;
			if (byAddress)
			{
				return ByRefTypeProxy.GetOrCreateByRef(writer.GetModule(), type);
			}
			if (!type.IsValueType())
			{
				return type;
			}
			return writer.GetModule().GetAssembly().GetCoreTypes().Object;
		}
	}
}
