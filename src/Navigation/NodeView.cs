/*
 * Lets a node hold a TypeImporter and lets a nested rule resolve a type through the importer of
 * the nearest qualifying ancestor.
 */
using System.Runtime.CompilerServices;
namespace Navigation {
	public class
		NodeView:

		Naming.ConstructorBuilder2 {
		protected Metadata.Importers.TypeImporter host;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Metadata.Importers.TypeImporter GetHost() {
			return host;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetHost(Metadata.Importers.TypeImporter value) {
			host = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public NodeView FindRoot() {
			{for(TypeContainers.ArrayType node = this; node != null; node = node.EnclosingContainer)if(node.NraaoRYj7Nw() != null)return node as NodeView;}
			return null;
		}

		public sealed class HostRule: AttributeRecords.AccessorMethod {
			public HostRule(NodeView owner, Syntax.ExpressionNode type, ModifierFlags.ModifierFlags modifiers, string name, ItemRegistry.ItemCollection attributes, Context.SourceLocation location)
				: base(owner, type, modifiers, new MemberNames.CacheOptions(name, location), attributes) {
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			protected override bool CanLoadHost() {
				if(base.CanLoadHost()) {
					// The direct cast throws if ContainingType is not a NodeView.
					NodeView root = ((NodeView)ContainingType).FindRoot();
					if(root != null && root.GetHost() != null)
						LihWrgMHvn = root.GetHost().ImportType(zceao9qtbu6());
					// Still true when there is no root or importer, leaving LihWrgMHvn unchanged;
					// only the base check can fail.
					return true;
				}
				return false;
			}
		}}
}
