/*
 * A method that the compiler declares on a generated type, such as the Invoke of a delegate or the
 * method that holds a lambda body. Besides the method declaration and body block it inherits, it
 * gets an IL writer when its body is written and keeps whether a return label was asked for.
 */
using System.Reflection.Emit;
using App.Tree;
using ModelTypes;
using ILWriting;
using MemberNames;
using Emit.Generated;
using MethodDeclarations;
using ItemRegistry;
using Signatures;
using Syntax;
using Targets;
using TreeBuilding;

namespace GeneratedMethods
{
    public class MethodBody : DescriptorBase
    {
        private readonly ExpressionNode returnTypeExpression;
        private bool hasReturnLabel;

        public MethodBody(ProxyTypeBase owner, ExpressionNode returnType, ModifierFlags.ModifierFlags modifiers, CacheOptions name, MethodSignature signature, ItemCollection attributes)
            : base(owner, returnType, modifiers, name, signature, attributes)
        {
            returnTypeExpression = returnType;
            Body = new AttributeTarget(owner, signature, name.GetLocation(), (LayoutNode.NodeFlags)0);
        }

        /// <summary>
        /// The parameters of the method.
        /// </summary>
        public MethodSignature Signature
        {
            get { return Parameters; }
            set { Parameters = value; }
        }

        /// <summary>
        /// The resolved return type.
        /// </summary>
        public TypeInfo ReturnType
        {
            get { return LihWrgMHvn; }
            set { LihWrgMHvn = value; }
        }

        public AttributeTarget GetBody()
        {
            return Body;
        }

        /// <summary>
        /// Gives the method its body block (the block built over its parameters).
        /// </summary>
        public void SetParameters(AttributeTarget block)
        {
            SetBody(block);
        }

        public MethodSignature GetParameters()
        {
            return Parameters;
        }

        /// <summary>
        /// Null until DefineReturnLabel; the writer defines the label itself on its generator and
        /// marks it where the body ends.
        /// </summary>
        public object GetReturnLabel()
        {
            return hasReturnLabel ? this : null;
        }

        public void DefineReturnLabel()
        {
            hasReturnLabel = true;
        }

        /// <summary>
        /// The writer for this body, over the generator of the method being built.
        /// </summary>
        public override ILWriter CreateBuilder(ILGenerator generator, TreeBuilder tree)
        {
            return new ILWriter(this, generator, GetParameters(), tree);
        }

        /// <summary>
        /// Clears what a previous definition left behind before the method is defined again.
        /// </summary>
        protected virtual void Reset()
        {
            hasReturnLabel = false;
        }

        /// <summary>
        /// Resolves the return type; false when it does not resolve.
        /// </summary>
        protected virtual bool HasMoreItems()
        {
            Reset();
            ReturnType = returnTypeExpression.Resolve(SignatureContext());
            return ReturnType != null;
        }

        protected override bool LoadState()
        {
            return HasMoreItems() && BindParameters();
        }

        /// <summary>
        /// Ends the method, which must have asked for its return label by now.
        /// </summary>
        public virtual void Finish()
        {
            if (!hasReturnLabel)
                throw new System.InvalidOperationException();
        }
    }
}
