/*
 * Emits an anonymous function as a generated method, plus the IL that turns it into a delegate.
 * Match resolves the node and records the simple name of the declaring type. On the first EmitIl,
 * BuildClosure picks the host type, access modifiers and type parameters, and names the method
 * from a per-proxy lambda counter; the closure builder then defines the method. EmitIl pushes a
 * receiver, loads the method pointer and constructs the delegate, and for static lambdas it may
 * route construction through a lazily filled static cache field. The closure and the cache field
 * are created once and reused by every later EmitIl call on the same instance.
 */
using System;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace CodeEmit
{
   public class ExpressionEmitter : Expressions.Compilation.ExpressionRewriter
   {
      /// <summary>
      /// Passed unchanged to the ClosureBuilder and exposed through Scope().
      /// </summary>
      protected readonly Signatures.MethodSignature OwnerScope;
      /// <summary>
      /// Set by BuildClosure. When null, an instance lambda uses this as its receiver; otherwise
      /// the target supplies the receiver.
      /// </summary>
      private Targets.EmitTarget target;
      private Expressions.Compilation.ExpressionRewriter.ClosureBuilder closure;
      /// <summary>
      /// Created at most once, and only for static closures, so repeated emits share one field.
      /// </summary>
      private AttributeRecords.AccessorMethod cacheField;
      /// <summary>
      /// Filled lazily by CanMatch and used as the method-name prefix only when the host is not the
      /// target.
      /// </summary>
      private string ownerName;
      private Cursors.FieldCursor cursor;
      private MethodGroups.ExpressionNode node;
      
      [MethodImpl(MethodImplOptions.NoInlining)]
      public ExpressionEmitter(Signatures.MethodSignature signature, Hosting.EmitterHost host, ModelTypes.TypeInfo targetType, ModelTypes.TypeInfo delegateType, Context.SourceLocation location) : base(host, targetType, location)
      {
         OwnerScope = signature;
         Type = delegateType;
      }
      
      // The static field that caches the delegate of a lambda that captures nothing.
      public AttributeRecords.AccessorMethod GetHoistedField()
      {
         return cacheField;
      }
      
      public override string ReadLabel()
      {
         return Messages.StringTable.GetString(4084);
      }
      
      [MethodImpl(MethodImplOptions.NoInlining)]
      public MethodGroups.ExpressionNode GetNode()
      {
         return node;
      }
      
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void SetNode(MethodGroups.ExpressionNode value)
      {
         node = value;
      }
      
      [MethodImpl(MethodImplOptions.NoInlining)]
      public override bool IsComplete()
      {
         // Always reports the node as incomplete.
         return false;
      }
      
      [MethodImpl(MethodImplOptions.NoInlining)]
      public Signatures.MethodSignature Scope()
      {
         return OwnerScope;
      }
      
      [MethodImpl(MethodImplOptions.NoInlining)]
      public Cursors.FieldCursor GetCursor()
      {
         return cursor;
      }
      
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void SetCursor(Cursors.FieldCursor value)
      {
         cursor = value;
      }
      
      [MethodImpl(MethodImplOptions.NoInlining)]
      public override Targets.EmitTarget GetTarget()
      {
         return target;
      }
      
      [MethodImpl(MethodImplOptions.NoInlining)]
      public override ExpressionModel.Expression2 VisitCallSite(Data.Options.OptionSet options)
      {
         // Always reports error 1945 at Location and yields no expression.
         options.GetSiblingCursor().Error(1945, Location, Messages.StringTable.GetString(6200));
         return null;
      }
      
      [MethodImpl(MethodImplOptions.NoInlining)]
      private bool CanMatch(Data.Options.OptionSet options)
      {
         // Accept is only consulted when the context is unresolved; a resolved context goes
         // straight to filling ownerName.
         if (!GetContext().IsResolved() && Accept(options) == null)
         {
            return false;
         }
         if (ownerName == null)
         {
            // The cast assumes options.Inner is a CacheBackend; any other type throws
            // InvalidCastException.
            MemberModel.CacheBackend backend = (MemberModel.CacheBackend)options.Inner;
            ownerName = backend.GetDeclaringType().GetSimpleName();
         }
         return true;
      }
      
      [MethodImpl(MethodImplOptions.NoInlining)]
      private Expressions.Compilation.ExpressionRewriter.ClosureBuilder BuildClosure(ILWriting.ILWriter writer)
      {
         ModifierFlags.ModifierFlags modifiers;
         Emit.Generated.ProxyTypeBase host = null;
         TypeEmit.TypeParameterSet typeParameters = null;
         EmitNodes.EmitNodeType root = GetContext().GetOwner().Root;
         // This branch is for lambdas that need an instance, either because they use this or
         // because they capture variables.
         if (root.UsesThis() || root.HasCaptures())
         {
            target = FindEnclosingTarget();
            host = target;
            if (target != null)
            {
               // When the lambda captures this, a this reference is registered on the root's scope
               // so the target can supply it.
               if (root.Context.IsCapturingThis())
               {
                  root.Context.GetScope().AddThisReference(writer, target);
               }
            }
            else
            {
               Targets.AttributeTarget declaringTarget = root.Context.GetDeclaringTarget();
               Scopes.EmitScope declaringScope = declaringTarget.GetScope();
               if (root.HasCaptures())
               {
                  Hosting.EmitterHost current = root.Context;
                  Scopes.EmitScope scope;
                  // The do-while checks the root's own scope first, then walks parent hosts until
                  // one has a scope or the chain ends.
                  do
                  {
                     scope = current.GetScope();
                     current = current.Parent != null ? current.Parent.Context : null;
                  }
                  while (scope == null && current != null);
                  if (scope == null)
                  {
                     // With no scope anywhere, the root is deferred; host stays null and later
                     // falls back to the root proxy type.
                     declaringTarget.AddPending(root);
                  }
                  else if (scope.Kind == MemberKinds.TypeKind.Struct)
                  {
                     // In a struct scope the method goes on the registry's proxy type with the
                     // struct's type parameters, and target stays null.
                     host = scope.ModuleRegistry.GetProxyType();
                     typeParameters = scope.GetTypeParameters();
                  }
                  else if (declaringScope is StoreyClasses.NestedScope)
                  {
                     target = declaringScope;
                     host = target;
                  }
               }
            }
            // Instance closures are internal when bound to a target and private otherwise; neither
            // is static, so EmitIl pushes a receiver.
            modifiers = target != null ? ModifierFlags.ModifierFlags.INTERNAL : ModifierFlags.ModifierFlags.PRIVATE;
         }
         else
         {
            if (writer.Current != null)
            {
               target = writer.Current.GetTarget();
               host = target;
            }
            // Without this or captures the method is private static, so EmitIl pushes null as the
            // receiver and the method may be cached.
            modifiers = ModifierFlags.ModifierFlags.PRIVATE | ModifierFlags.ModifierFlags.STATIC;
         }
         if (target == null && typeParameters == null)
         {
            // Writer type parameters are used only when neither a target nor a struct scope
            // supplied any.
            typeParameters = writer.GetTypeParameters();
         }
         if (host == null)
         {
            host = writer.GetRootScope().ModuleRegistry.GetProxyType();
         }
         // A prefix is added only when the method lands on a different type than its target, for
         // example the root proxy, so lambdas from different owners get distinct names.
         string prefix = host != target ? ownerName : null;
         Emit.Generated.ProxyTypeBase proxy = host.GetProxyType();
         int lambdaIndex = proxy.GetLambdaCount();
         // Read then increment: with a count of 2 this lambda gets index 2 and the proxy moves to
         // 3, so the next lambda on that proxy gets 3.
         proxy.SetLambdaCount(lambdaIndex + 1);
         string name = Naming.ConstructorBuilder2.MakeName(prefix, Messages.StringTable.GetString(6332), null, lambdaIndex);
         MemberNames.CacheOptions cacheOptions;
         if (typeParameters == null)
         {
            cacheOptions = new MemberNames.CacheOptions(name, GetSpan());
         }
         else
         {
            TypeEmit.TypeParameterSet clonedParameters = new TypeEmit.TypeParameterSet(typeParameters.Count);
            // Each parameter is cloned so the generated method owns its own copies instead of
            // sharing the enclosing ones.
            for (int index = 0; index < typeParameters.Count; index++)
            {
               clonedParameters.Add(typeParameters[index].Clone(null));
            }
            cacheOptions = new MemberNames.CacheOptions(name, clonedParameters, GetSpan());
         }
         return new Expressions.Compilation.ExpressionRewriter.ClosureBuilder(host, this, target, new Rewriting.PassthroughNode(TargetType, GetSpan()), modifiers, cacheOptions, OwnerScope);
      }
      
      [MethodImpl(MethodImplOptions.NoInlining)]
      protected override ExpressionModel.Expression2 Match(Data.Options.OptionSet options)
      {
         if (!CanMatch(options))
         {
            return null;
         }
         State = ExpressionModel.EmitState.Resolved;
         return this;
      }
      
      [MethodImpl(MethodImplOptions.NoInlining)]
      public override void EmitIl(ILWriting.ILWriter writer)
      {
         // Building happens once, so later EmitIl calls reuse the same generated method.
         if (closure == null)
         {
            closure = BuildClosure(writer);
            closure.Define();
            closure.CompleteBuild();
         }
         bool isStatic = (closure.GetModifiers() & ModifierFlags.ModifierFlags.STATIC) != 0;
         // Caching applies only to static closures whose declaring type is not generic, when the
         // writer allows it and no field exists yet.
         if (isStatic && cacheField == null && !writer.HasNoCaching() && !closure.GetDeclaringType().IsGeneric())
         {
            Emit.Generated.ProxyTypeBase proxy = closure.Owner.GetProxyType();
            // The post-increment gives each cache field on a proxy its own index.
            int cacheIndex = proxy.CacheFieldCount++;
            // When the target has a type map, the field type is ResultType with that map's
            // substitutions applied.
            ModelTypes.TypeInfo fieldType = target != null && target.GetTypeMap() != null ? target.GetTypeMap().Substitute(ResultType) : ResultType;
            cacheField = new AttributeRecords.AccessorMethod(
               proxy,
               new Rewriting.PassthroughNode(fieldType, Location),
               ModifierFlags.ModifierFlags.PRIVATE | ModifierFlags.ModifierFlags.STATIC | ModifierFlags.ModifierFlags.COMPILER_GENERATED,
               new MemberNames.CacheOptions(Naming.ConstructorBuilder2.MakeName(null, Messages.StringTable.GetString(6338), Messages.StringTable.GetString(6344), cacheIndex), Location),
               null);
            cacheField.Define();
            proxy.AddMember(cacheField);
         }
         Label done = writer.DefineLabel();
         if (cacheField != null)
         {
            writer.EmitField(OpCodes.Ldsfld, cacheField.GetFieldInfo());
            // If the cached delegate is non-null, control jumps to done, where the field is loaded
            // again and used directly.
            writer.EmitBranch(OpCodes.Brtrue_S, done);
         }
         // The receiver must be on the stack before the function pointer, because the delegate
         // constructor takes the object first.
         if (isStatic)
         {
            writer.EmitNull();
         }
         else if (target == null)
         {
            writer.EmitThis();
            if (writer.Current != null && writer.GetFrame() != null)
            {
               // Inside a frame, the real this is read from the frame's this slot field rather
               // than taken directly.
               writer.EmitField(OpCodes.Ldfld, writer.GetFrame().GetThisSlot().Field.GetFieldInfo());
            }
         }
         else
         {
            ExpressionModel.Expression2 receiver = target.GetReceiver(writer).Bind(new Data.Options.OptionSet(writer.GetVisitContext()));
            if (receiver != null)
            {
               receiver.EmitIl(writer);
            }
         }
         ModelMethods.AttributeBuilderSource method = closure.GetMethodSource();
         // On a generic target type, ldftn needs the method on the constructed type. Outside a
         // generic context, TypeBuilder.GetMethod maps it onto the target's runtime type.
         if (target != null && target.GetDeclaringType().IsGeneric())
         {
            if (writer.IsGenericContext())
            {
               writer.EmitMember(OpCodes.Ldftn, method);
            }
            else
            {
               ModelTypes.TypeInfo targetType = target.Definition.Type;
               writer.EmitMethod(OpCodes.Ldftn, TypeBuilder.GetMethod(targetType.GetRuntimeType(), method.GetMethodInfo()));
            }
         }
         else
         {
            if (method.IsGeneric())
            {
               TreeModel.TreeNode[] typeArguments;
               // Type arguments come from the current scope's generic context when that scope has
               // type parameters, and otherwise from the closure.
               Scopes.EmitScope scope = writer.Current != null ? writer.Current.GetTarget() as Scopes.EmitScope : null;
               if (scope != null && scope.GetTypeParameters() != null)
               {
                  typeArguments = scope.GetGenericContext().ArgumentTypes;
               }
               else
               {
                  typeArguments = closure.GetTypeArguments();
               }
               method = method.MakeGeneric(writer.GetVisitContext(), typeArguments);
            }
            writer.EmitMember(OpCodes.Ldftn, method);
         }
         ModelMethods.AttributeBuilderSource delegateConstructor = Generated.Proxies.SecuredProxyType.ToRuntimeHandle(ResultType);
         // newobj consumes the receiver and the function pointer and leaves the new delegate on
         // the stack.
         writer.EmitMember(OpCodes.Newobj, delegateConstructor);
         if (cacheField != null)
         {
            // The fresh delegate is stored and then reloaded at done, so both the cached path and
            // the fresh path end with the field's value on the stack.
            writer.EmitField(OpCodes.Stsfld, cacheField.GetFieldInfo());
            writer.MarkLabel(done);
            writer.EmitField(OpCodes.Ldsfld, cacheField.GetFieldInfo());
         }
      }
      
      [MethodImpl(MethodImplOptions.NoInlining)]
      private Targets.EmitTarget FindEnclosingTarget()
      {
         // The search starts at the parent context, so the node's own context is never checked.
         App.Tree.LayoutNode current = GetContext().Parent;
         while (current != null)
         {
            Targets.EmitTarget found = current.Root.FindTarget();
            if (found != null)
            {
               return found;
            }
            current = current.Parent;
         }
         return null;
      }
      
      [MethodImpl(MethodImplOptions.NoInlining)]
      public override string GetName()
      {
         // The reported name is taken from ResultType.
         return ResultType.GetName();
      }
   }
}
