/*
 * Builds a console model node that adds a bound expression to its control tree when its controls
 * are built. It resolves the member named by DefaultName on the current type and places the
 * expression under an expanded header node and body node in Body, then defers to the base
 * class. Operand processing sends one attribute slot to MarkSlot09Attribute and passes every other slot to
 * the base. A pending flag triggers cjtaocVBZgf, and releasing resources can clear Body.
 */
using System.Runtime.CompilerServices;
using App.Tree;
using App.Visitors;
using Compilation;
using Emit.Expressions;
using IlEmit;
using MethodDeclarations;
using MemberTables;
using MemberFilters;
using MemberKinds;
using Bindings;
using Wrappers;
using EmitNodes;
using ModuleStartup;

namespace App.Model
{
    public class ModelNode : DescriptorBase
    {
        private static readonly string[] Aliases;

        public static readonly string DefaultName;

        public ModelNode(Emit.Generated.ProxyTypeBase owner, Syntax.ExpressionNode returnType, ModifierFlags.ModifierFlags modifiers, MemberNames.CacheOptions name, Signatures.MethodSignature parameters, ItemRegistry.ItemCollection attributes)
            : base(owner, returnType, modifiers, name, parameters, attributes)
        {
        }

        static ModelNode()
        {
            // Initializer.EnsureInitialized runs before either string-table lookup, so both static
            // fields are filled only after it, once per type.
            Initializer.EnsureInitialized();
            Aliases = new string[] {
                Messages.StringTable.XXj41KveaYT(19080) };
            DefaultName = Messages.StringTable.XXj41KveaYT(147920);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Accept(NodeVisitor a)
            { a.Visit(this); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void WriteDefinition(EmitSupport.EmitContext a, ModelMethods.AttributeBuilderSource b, byte[] c, AttributeEmission.AttributeRegistry e)
        {
            // Only the slot equal to e.AttributeSlot09 is handled here; any other slot goes to the
            // base and returns early, so MarkSlot09Attribute never runs for it.
            if (a.swqH7Nq0Kw != e.AttributeSlot09)
                { base.WriteDefinition(a, b, c, e); return; }
            MarkSlot09Attribute();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool ApplyPendingFlags()
        {
            // The bitwise test runs cjtaocVBZgf only when the Pending bit is set in PendingWork,
            // and the method returns true either way.
            if ((PendingWork & MemberModel.CacheBackend.PendingWorkFlags.Pending) != 0)
                cjtaocVBZgf();
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ShouldEmit()
        {
            // The base result is ignored and this override always reports true; Body is
            // cleared only when the chained WriteMetadataOnly check holds.
            base.ShouldEmit();

            if (FindModule().GetCompilerSettings().WriteMetadataOnly)
                Body = null;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitMethodBody()
        {
            ModelTypes.TypeInfo typeInfo = ContainingType.GetPrimaryPart().QeJe7AMrSK();
            // If the type info or GetBodyBlock() is null, no node is added and only the base
            // controls are built.
            if (typeInfo == null || GetBodyBlock() == null)
            {
                base.EmitMethodBody();
                return;
            }

            // The field access for DefaultName is bound in declared mode against the resolved type
            // info, and the result is cast with as.
            ModelMethods.AttributeBuilderSource source = BindingContext.FindMember(typeInfo,
                    new FieldAccess(DefaultName, 0, TypeKind.Destructor, null, null),
                    BindingMode.Declared) as ModelMethods.AttributeBuilderSource;
            MethodGroups.ExpressionNode expression = MethodGroups.ExpressionNode.Tng7l9Mw66(source, typeInfo, irVa6s446EH());
            expression.VjNfUrHync = new ExpressionEmitter(
                    typeInfo, irVa6s446EH());

            // The header takes its key and text from Body, while the body uses
            // irVa6s446EH() for both; each is expanded so its content shows at once.
            EmitNodeType header = new EmitNodeType((LayoutNode) Body, Body.Key, Body.Text);
            header.SetExpanded(true);
            EmitNodeType body = new EmitNodeType((LayoutNode) Body, irVa6s446EH(), irVa6s446EH());
            body.SetExpanded(true);
            body.AppendChild(new ValueWrapper(new BindingNode(expression, new NodeList(0)), Context.SourceLocation.gtw43pt4v0B));

            // The header is passed twice, once inside the EmitNode and once as the second
            // argument.
            Body.AddUnderHeader(new EmitNode(header, body, irVa6s446EH()), header);

            // The base controls are built after the new node is added.
            base.EmitMethodBody();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string Describe()
            { return ContainingType.GetDiagnosticText() + Messages.StringTable.XXj41KveaYT(147904) + ContainingType.GetDeclaredName().S4Y8a7J9gE + Messages.StringTable.XXj41KveaYT(147912); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool LoadState()
        {
            // Copies HkO4KD7DopU into LihWrgMHvn and always returns true.
            LihWrgMHvn = FindModule().G7lnXCPPq9().HkO4KD7DopU;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public override string[] GetNames()
            { return Aliases; }
    }
}
