/*
 * Represents array, by-reference and pointer types over an element type descriptor for code
 * emission; each resolves to a runtime Type built from the element's Type and caches it after the
 * first call. Static factory methods look up a per-context dictionary and create and register an
 * instance on a miss, so a context holds one proxy per element type and, for arrays, per rank.
 * Array proxies also get the runtime-provided constructor and element accessor methods from the
 * context's ModuleBuilder. They also build display names, recursing through nested arrays.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using ByRefTypeProxies;
using Forwarding;
using TypeKind = MemberKinds.TypeKind;

namespace ArrayTypeProxies
{
	public partial class ArrayTypeProxy : ForwardingDescriptor {
		private readonly int rank;
		private readonly ModuleCompilation.EmitContext context;

		/// <summary>
		/// Arrays report the type arguments of their resolved target, while the by-ref and pointer
		/// proxies below report null.
		/// </summary>
		public override ModelTypes.TypeInfo[] GetTypeArguments () {
			return Resolved ().GetTypeArguments ();
		}

		public int GetRank () {
			return rank;
		}

		/// <summary>
		/// Builds a signature of rank int parameters, one per dimension, and asks the ModuleBuilder
		/// for the array class's constructor. The null return type makes it return void.
		/// </summary>
		public MethodInfo GetConstructor () {
			ModuleBuilder module = context.GetModuleBuilder ();
			Type[] parameterTypes = new Type [rank];
			for (int i = 0; i < rank; i++) {
				parameterTypes [i] = context.GetTypeSystem ().GetCoreTypes ().IntType.TypeFromHandle ();
			}
			return module.GetArrayMethod (TypeFromHandle (), AttributeModel.BindingOptions.ConstructorName, CallingConventions.HasThis, null, parameterTypes);
		}

		/// <summary>
		/// Uses the same index signature as the constructor, but returns a by-reference to the
		/// element type. That type comes from the shared by-ref proxy, so the same instance is
		/// reused across calls.
		/// </summary>
		public MethodInfo GetAddressMethod () {
			ModuleBuilder module = context.GetModuleBuilder ();
			Type[] parameterTypes = new Type [rank];
			for (int i = 0; i < rank; i++) {
				parameterTypes [i] = context.GetTypeSystem ().GetCoreTypes ().IntType.TypeFromHandle ();
			}
			return module.GetArrayMethod (TypeFromHandle (), Messages.StringTable.Get (201820), CallingConventions.HasThis | CallingConventions.Standard, ByRefTypeProxy.GetOrCreateByRef (context, Inner ()).TypeFromHandle (), parameterTypes);
		}

		/// <summary>
		/// Returns the element type itself, taking one int index per dimension.
		/// </summary>
		public MethodInfo GetGetMethod () {
			ModuleBuilder module = context.GetModuleBuilder ();
			Type[] parameterTypes = new Type [rank];
			for (int i = 0; i < rank; i++) {
				parameterTypes [i] = context.GetTypeSystem ().GetCoreTypes ().IntType.TypeFromHandle ();
			}
			return module.GetArrayMethod (TypeFromHandle (), Messages.StringTable.Get (201838), CallingConventions.HasThis | CallingConventions.Standard, Inner ().TypeFromHandle (), parameterTypes);
		}

		/// <summary>
		/// Setter parameters are the rank indices followed by the value, so a rank 2 array of T
		/// gets (int, int, T) with a void return.
		/// </summary>
		public MethodInfo GetSetMethod () {
			ModuleBuilder module = context.GetModuleBuilder ();
			Type[] parameterTypes = new Type [rank + 1];
			for (int i = 0; i < rank; i++) {
				parameterTypes [i] = context.GetTypeSystem ().GetCoreTypes ().IntType.TypeFromHandle ();
			}
			parameterTypes [rank] = Inner ().TypeFromHandle ();
			return module.GetArrayMethod (TypeFromHandle (), Messages.StringTable.Get (201848), CallingConventions.HasThis | CallingConventions.Standard, context.GetTypeSystem ().GetCoreTypes ().VoidType.TypeFromHandle (), parameterTypes);
		}

		/// <summary>
		/// Rank 1 uses MakeArrayType() to get the zero-based vector type T[]. MakeArrayType(1)
		/// would give a distinct multidimensional type of rank one, which is not interchangeable
		/// with it.
		/// </summary>
		public override Type TypeFromHandle () {
			if (cachedType == null) {
				if (rank == 1)
					cachedType = Inner ().TypeFromHandle ().MakeArrayType ();
				else
					cachedType = Inner ().TypeFromHandle ().MakeArrayType (rank);
			}
			return cachedType;
		}

		protected override string GetExtraText () {
			return FormatRankSuffix (rank);
		}

		/// <summary>
		/// The separator is appended rank - 1 times between the opening and closing parts. So rank
		/// 3 yields open, two separators, close, and any rank of 1 or less yields just open and
		/// close.
		/// </summary>
		public static string FormatRankSuffix (int rank) {
			var sb = new StringBuilder ();
			sb.Append (Messages.StringTable.Get (62354));
			for (int i = 1; i < rank; i++) {
				sb.Append (Messages.StringTable.Get (40330));
			}
			sb.Append (Messages.StringTable.Get (40466));
			return sb.ToString ();
		}

		public override string Format (bool compact) {
			var sb = new StringBuilder ();
			AppendFormatted (sb, compact);
			return sb.ToString ();
		}

		/// <summary>
		/// Nested array proxies recurse, so the innermost element is written first. Each level then
		/// appends its own suffix after those of the arrays it contains.
		/// </summary>
		private void AppendFormatted (StringBuilder sb, bool compact) {
			var nested = Inner () as ArrayTypeProxy;
			if (nested != null)
				nested.AppendFormatted (sb, compact);
			else
				sb.Append (Inner ().Format (compact));
			if (compact) {
				sb.Append (FormatRankSuffix (rank));
				return;
			}
			// The non-compact form writes an extra piece once before the first separator, then one
			// separator per extra dimension. Rank 1 writes only the opening and closing parts.
			sb.Append (Messages.StringTable.Get (62354));
			for (int i = 1; i < rank; i++) {
				if (i == 1)
					sb.Append (Messages.StringTable.Get (201858));
				sb.Append (Messages.StringTable.Get (201866));
			}
			sb.Append (Messages.StringTable.Get (40466));
		}

		/// <summary>
		/// Shorthand for the single-dimension vector case, rank 1.
		/// </summary>
		public static ArrayTypeProxy GetArrayTypeProxy (object context, object elementType) {
			return GetOrCreateArrayTypeProxy (context, elementType, 1);
		}

		/// <summary>
		/// The context is cast both to the emit context and to the cache backend, so it must be
		/// both. The proxy is attached to the core array base type before it is stored, so every
		/// proxy returned from the dictionary has been attached.
		/// </summary>
		public static ArrayTypeProxy GetOrCreateArrayTypeProxy (object context, object elementType, int rank) {
			var key = new ArrayTypeKey ((ModelTypes.TypeInfo) elementType, rank);
			ArrayTypeProxy proxy;
			if (((ModuleCompilation.EmitContext) context).ArrayTypes ().TryGetValue (key, out proxy))
				return proxy;
			proxy = new ArrayTypeProxy ((ModuleCompilation.EmitContext) context, (ModelTypes.TypeInfo) elementType, rank);
			proxy.Attach (((MemberModel.CacheBackend) context).GetTypeSystem ().GetCoreTypes ().ArrayBaseType);
			((ModuleCompilation.EmitContext) context).ArrayTypes ().Add (key, proxy);
			return proxy;
		}

		public override List<Bindings.TypeBinding> GetBindings (ModelMembers.ArrayNode node) {
			return Inner ().GetBindings (node);
		}

		/// <summary>
		/// Key for the per-context array dictionary. Element types match only by reference
		/// identity, so two distinct descriptors get separate proxies even at the same rank. The
		/// hash combines the element's hash with the rank.
		/// </summary>
		public struct ArrayTypeKey : IEquatable<ArrayTypeKey> {
			private ModelTypes.TypeInfo elementType;
			private int rank;

			public ArrayTypeKey (ModelTypes.TypeInfo elementType, int rank) {
				this.elementType = elementType;
				this.rank = rank;
			}

			public override int GetHashCode () {
				return elementType.GetHashCode () ^ rank.GetHashCode ();
			}

			public bool Equals (ArrayTypeKey other) {
				return (object) other.elementType == (object) elementType && other.rank == rank;
			}
		}
	}
}

namespace ByRefTypeProxies
{
	[DebuggerDisplay ("{DisplayDebugInfo()}")]
	internal partial class ByRefTypeProxy : ForwardingDescriptor {
		public override ModelTypes.TypeInfo[] GetTypeArguments () {
			return null;
		}

		private string DisplayDebugInfo () {
			return Messages.StringTable.Get (40572) + GetName ();
		}

		public override Type TypeFromHandle () {
			if (cachedType == null) {
				cachedType = Inner ().TypeFromHandle ().MakeByRefType ();
			}
			return cachedType;
		}

		public override string GetName () {
			return Inner ().GetName ();
		}

		/// <summary>
		/// Rejects an element that is already by-reference, since MakeByRefType cannot wrap a
		/// by-ref type. Otherwise it returns the context's single proxy for that element, creating
		/// and registering it on first request.
		/// </summary>
		public static ByRefTypeProxy GetOrCreateByRef (object context, object elementType) {
			if (((ModelMembers.ArrayNode) elementType).Kind == TypeKind.ByRef)
				throw new ArgumentException ();
			ByRefTypeProxy proxy;
			if (((ModuleCompilation.EmitContext) context).ByRefTypes ().TryGetValue ((ModelTypes.TypeInfo) elementType, out proxy))
				return proxy;
			proxy = new ByRefTypeProxy ((ModelTypes.TypeInfo) elementType);
			((ModuleCompilation.EmitContext) context).ByRefTypes ().Add ((ModelTypes.TypeInfo) elementType, proxy);
			return proxy;
		}

		/// <summary>
		/// Takes its state straight from the element, so a by-ref proxy always reports the same
		/// state as the type it refers to.
		/// </summary>
		protected override void Refresh (bool deep) {
			State = Inner ().GetState ();
		}
	}
}

namespace CachedByRefTypeProxies
{
	[DebuggerDisplay ("{DisplayDebugInfo()}")]
	internal class CachedByRefTypeProxy : ByRefTypeProxy {
		public CachedByRefTypeProxy (ModelTypes.TypeInfo elementType) : base (elementType) {
		}

		private string DisplayDebugInfo () {
			return Messages.StringTable.Get (121338) + GetName ();
		}

		/// <summary>
		/// Uses a dictionary separate from the one in GetOrCreateByRef, so the cached and plain
		/// by-ref proxies for the same element are different instances.
		/// </summary>
		public static ByRefTypeProxy GetOrCreateCachedByRef (object context, object elementType) {
			if (((ModelMembers.ArrayNode) elementType).Kind == TypeKind.ByRef)
				throw new ArgumentException ();
			CachedByRefTypeProxy proxy;
			if (((ModuleCompilation.EmitContext) context).CachedByRefTypes ().TryGetValue ((ModelTypes.TypeInfo) elementType, out proxy))
				return proxy;
			proxy = new CachedByRefTypeProxy ((ModelTypes.TypeInfo) elementType);
			((ModuleCompilation.EmitContext) context).CachedByRefTypes ().Add ((ModelTypes.TypeInfo) elementType, proxy);
			return proxy;
		}
	}
}

namespace PointerTypeProxies
{
	internal partial class PointerTypeProxy : ForwardingDescriptor {
		public override ModelTypes.TypeInfo[] GetTypeArguments () {
			return null;
		}

		public override Type TypeFromHandle () {
			if (cachedType == null) {
				cachedType = Inner ().TypeFromHandle ().MakePointerType ();
			}
			return cachedType;
		}

		protected override string GetExtraText () {
			return Messages.StringTable.Get (42512);
		}

		/// <summary>
		/// Unlike the by-ref factories, this accepts any element kind, including a pointer or
		/// by-ref descriptor.
		/// </summary>
		public static PointerTypeProxy GetOrCreatePointer (object context, object elementType) {
			PointerTypeProxy proxy;
			if (!((ModuleCompilation.EmitContext) context).PointerTypes ().TryGetValue ((ModelTypes.TypeInfo) elementType, out proxy)) {
				proxy = new PointerTypeProxy ((ModelTypes.TypeInfo) elementType);
				((ModuleCompilation.EmitContext) context).PointerTypes ().Add ((ModelTypes.TypeInfo) elementType, proxy);
			}
			return proxy;
		}
	}
}
