/*
 * Emits one runtime method of a generated type and ties it to the interface or base member it
 * implements. TryEmitInvocation runs first: it looks up the implemented member in the container's
 * pending implementations, reports mismatches, and settles the final attributes and name. It
 * leaves its result in currentMember. Then CreateMethodSignature defines the MethodBuilder, and
 * EmitBody maps explicit implementations, applies parameter attributes and writes IL for the
 * resolved block. WriteToken runs last and hands the method token to the tree builder that
 * EmitBody created; if no body was emitted, it does nothing.
 */
using MemberDeclarations;
using PropertyDeclarationBases;
using ILWriting;
using Targets;
using EmitNodes;

namespace Generated.Emit {
public class MethodEmitter {
  /// <summary>
  /// Source member being compiled; every report location, name, parameter list and calling
  /// convention comes from it.
  /// </summary>
  public readonly IMethodData Owner;
  /// <summary>
  /// Member this method implements or overrides. TryEmitInvocation sets it, and it is null when no
  /// match is kept; DefineOverride and the attribute flags depend on it.
  /// </summary>
  public ModelMethods.AttributeBuilderSource currentMember;
  protected AttributeSpec declaringType;
  /// <summary>
  /// Source modifiers (STATIC, OVERRIDE, ABSTRACT, VIRTUAL and so on) that decide whether a match
  /// is kept and whether Final is added.
  /// </summary>
  protected ModifierFlags.ModifierFlags methodFlags;
  /// <summary>
  /// Reflection attributes passed to DefineMethod. TryEmitInvocation may OR in NewSlot, Virtual,
  /// HideBySig and Final, so it must run before DefineMethodBuilder.
  /// </summary>
  protected System.Reflection.MethodAttributes attributes;
  protected ModelTypes.TypeInfo returnType;
  /// <summary>
  /// Stays null unless EmitBody resolves a block; WriteToken uses that null to skip methods without
  /// emitted bodies.
  /// </summary>
  private TreeBuilding.TreeBuilder treeBuilder;
  private string methodName;
  private System.Reflection.Emit.MethodBuilder methodBuilder;

  /// <summary>
  /// Returns the builder from DefineMethodBuilder, or null before that call.
  /// </summary>
  [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  [System.Runtime.CompilerServices.SpecialName]
  public System.Reflection.Emit.MethodBuilder MethodBuilder() {
    return this.methodBuilder;
  }

  [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  [System.Runtime.CompilerServices.SpecialName]
  public ModelTypes.TypeInfo ReturnType() {
    return this.returnType;
  }

  [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  [System.Runtime.CompilerServices.SpecialName]
  public string MethodName() {
    return this.methodName;
  }

  /// <summary>
  /// Returns false only when an interface-qualified method has no matching member or matches an
  /// accessor while not being one. Every other path returns true, even after reporting errors, and
  /// stores the final name and container definition.
  /// </summary>
  [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public bool TryEmitInvocation(global::Emit.Generated.ProxyTypeBase container, string fullName) {
    TypeWrapperFactory pending;
    ModelMethods.AttributeBuilderSource ambiguousMember;
    bool optional;
    IAttributeSource ownerSource, memberSource;
    CodeLengthSet.AccessorMethod accessor;

    // A null result skips all lookup and reporting, so currentMember keeps whatever value it
    // already held.
    pending = container.GetPendingImplementations();
    // Passed by ref, so the lookup can mark the found member as optional. Optional matches skip
    // the mismatch checks and are later kept only if the container lists the interface.
    optional = false;
    if (pending == null) {
      ambiguousMember = null;
    } else {
      this.currentMember = pending.FindInterfaceMethod(Owner.GetMemberName(), 
                                                       this.declaringType.InterfaceType, 
                                                       this, out ambiguousMember, 
                                                       ref optional);
      // Non-null InterfaceType means the method was written with an interface qualifier, so a
      // missing match is fatal.
      if (this.declaringType.InterfaceType != null) {
        if (this.currentMember == null) {
          // The error 550 message gets the text after the last dot of the declaring type's string,
          // dot included; for example "A.B.Get" gives ".Get".
          if ((object)this.declaringType is CodeLengthSet) {
            container.GetModule().GetReport().ReportError(550, 
                                              Owner.GetLocation(), 
                                              Messages.StringTable.Get(146286), 
                                              new string[]{this.Owner.ToString2(), 
                                                           this.declaringType.InterfaceType.ToString2(), 
                                                           this.declaringType.ToString2().
                                                            Substring(
                                                              this.declaringType.
                                                               ToString2().
                                                               LastIndexOf(
                                                                 '.'))});
          } else {
            container.GetModule().GetReport().ReportError(
                                  539, 
                                  Owner.GetLocation(), 
                                  Messages.StringTable.Get(146408), 
                                  this.declaringType.InterfaceType.ToString2(), 
                                  this.declaringType.GetFullName());
          }
          return false;
        }
        // An interface-qualified plain method must not bind to an accessor.
        if (this.currentMember.IsAccessor() && !Owner.IsAccessor()) {
          container.GetModule().GetReport().ReportRelatedSymbol(
                                this.currentMember);
          container.GetModule().GetReport().ReportError(
                                683, 
                                Owner.GetLocation(), 
                                Messages.StringTable.Get(146556), 
                                this.declaringType.ToString2(), 
                                this.currentMember.ToString2());
          return false;
        }
      } else if (this.currentMember != null && !optional) {
        // Unqualified match: a plain method matching an accessor, or an accessor matching an
        // interface's plain method, is reported but not rejected.
        if (!Owner.IsAccessor()) {
          if (this.currentMember.IsAccessor()) {
            container.GetModule().GetReport().ReportRelatedSymbol(
                                  this.currentMember);
            container.GetModule().GetReport().ReportError(
                                  470, 
                                  Owner.GetLocation(), 
                                  Messages.StringTable.Get(146730), 
                                  Owner.ToString2(), 
                                  TypeAnalysis.TypeHelpers.
                                   FormatBoxedReference(currentMember));
          }
        } else if (this.currentMember.GetDeclaringType().IsInterface()) {
          if (!this.currentMember.IsAccessor()) {
            container.GetModule().GetReport().ReportRelatedSymbol(
                                  this.currentMember);
            container.GetModule().GetReport().ReportError(686, 
                                              Owner.GetLocation(), 
                                              Messages.StringTable.Get(146842), 
                                              new string[]{Owner.ToString2(), 
                                                           TypeAnalysis.TypeHelpers.
                                                            FormatBoxedReference(currentMember), 
                                                           container.ToString2()});
          } else {
            // An accessor implementing an interface accessor is reported with 277 when it carries
            // its own access modifier without PUBLIC.
            accessor = (object)Owner as CodeLengthSet.AccessorMethod;
            if (accessor != null && accessor.HasCustomAccessModifier() && 
                  (accessor.GetModifiers() & ModifierFlags.ModifierFlags.PUBLIC) == 0) {
              container.GetModule().GetReport().ReportRelatedSymbol(
                                    this.currentMember);
              container.GetModule().GetReport().ReportError(
                                    277, 
                                    Owner.GetLocation(), 
                                    Messages.StringTable.Get(147068), 
                                    Owner.ToString2(), 
                                    this.currentMember.ToString2());
            }
          }
        }
        // Both name comparison and attribute equivalence report the same error, 8141, so one
        // mismatch can produce two reports.
        if (!HeaderValues.HeaderValueSet.AreNamesEqual(
                                          this.declaringType.GetSimpleName(), 
                                          this.currentMember.GetDeclaredName())) {
          container.GetModule().GetReport().ReportError(
                                8141, 
                                Owner.GetLocation(), 
                                Messages.StringTable.Get(147220), 
                                this.declaringType.ToString2(), 
                                currentMember.ToString2());
        }
        ownerSource = (object)Owner as IAttributeSource;
        memberSource = currentMember;
        if (ownerSource != null && memberSource != null && 
              !HeaderValues.HeaderValueSet.AreEquivalent(ownerSource, memberSource)) {
          container.GetModule().GetReport().ReportError(
                                8141, 
                                Owner.GetLocation(), 
                                Messages.StringTable.Get(147220), 
                                this.declaringType.ToString2(), 
                                currentMember.ToString2());
        }
      }
    }

    // This block decides whether the match is kept. Explicit implementations always keep it.
    // Implicit interface matches need a public method and, when optional, an interface the
    // container declares. Class members need a non-private method marked OVERRIDE. Static methods
    // never keep it.
    if (this.currentMember != null) {
      if (this.declaringType.IsExplicitImpl) {
        // A params method cannot explicitly implement a member without params (466).
        if (Owner.GetParameters().HasParams() && 
              !currentMember.GetParameters().HasParams()) {
          container.GetModule().GetReport().ReportRelatedSymbol(
                                this.currentMember);
          container.GetModule().GetReport().ReportError(
                                466, 
                                Owner.GetLocation(), 
                                Messages.StringTable.Get(147470), 
                                Owner.ToString2());
        }
        // A second candidate found by the lookup produces warning 473 at level 2; the first match
        // is still used.
        if (ambiguousMember != null) {
          container.GetModule().GetReport().ReportRelatedSymbol(
                                ambiguousMember);
          container.GetModule().GetReport().ReportRelatedSymbol(
                                this.currentMember);
          container.GetModule().GetReport().ReportWarning(
                                473, 
                                2, 
                                Owner.GetLocation(), 
                                Messages.StringTable.Get(147636), 
                                Owner.ToString2());
        }
      } else if (currentMember.GetDeclaringType().IsInterface()) {
        if ((attributes & System.Reflection.MethodAttributes.MemberAccessMask) != 
              System.Reflection.MethodAttributes.Public) {
          // A non-public method cannot implicitly implement an interface member, so it is emitted
          // as an ordinary method.
          currentMember = null;
        } else if (optional && 
                   (container.GetDeclaredInterfaces() == null || 
                    !((System.Collections.Generic.ICollection<ModelTypes.TypeInfo>)container.
                                                                             GetDefinition().
                                                                             GetInterfaces()).
                      Contains(currentMember.GetDeclaringType()))) {
          currentMember = null;
        }
      } else if ((attributes & System.Reflection.MethodAttributes.MemberAccessMask) == 
                   System.Reflection.MethodAttributes.Private || 
                 (this.methodFlags & ModifierFlags.ModifierFlags.OVERRIDE) == 0) {
        currentMember = null;
      }
      if ((this.methodFlags & ModifierFlags.ModifierFlags.STATIC) != 0) {
        // Runs after the branches above, so a static method never ends up virtual or mapped as an
        // override.
        currentMember = null;
      }
    }

    if (this.currentMember != null) {
      // Without OVERRIDE, an interface implementation takes a fresh vtable slot. For example, a
      // plain implicit implementation ends up NewSlot, Virtual, HideBySig and Final.
      if ((this.methodFlags & ModifierFlags.ModifierFlags.OVERRIDE) == 0 && 
            currentMember.GetDeclaringType().IsInterface()) {
        attributes |= System.Reflection.MethodAttributes.NewSlot;
      }
      attributes |= System.Reflection.MethodAttributes.Virtual | 
                    System.Reflection.MethodAttributes.HideBySig;
      // Final stops further overriding when the source asked for no virtual behaviour.
      if ((this.methodFlags & (
                                 ModifierFlags.ModifierFlags.
                                  ABSTRACT | 
                                 ModifierFlags.ModifierFlags.
                                  VIRTUAL | 
                                 ModifierFlags.ModifierFlags.
                                  OVERRIDE)) == 0) {
        attributes |= System.Reflection.MethodAttributes.Final;
      }
      // Records the match with the pending set so the container can later see which interface
      // members are implemented.
      pending.ImplementMethod(Owner.GetMemberName(), 
                              this.declaringType.InterfaceType, 
                              this, 
                              this.declaringType.IsExplicitImpl, out ambiguousMember, 
                              ref optional);
      if (!currentMember.GetDeclaringType().IsInterface() && 
            !this.declaringType.IsExplicitImpl && 
            currentMember.IsAccessor()) {
        // Overriding a class accessor implicitly reuses that accessor's defined name in place of
        // the name passed in.
        fullName = this.currentMember.GetMemberDefinition().GetName();
      }
    }

    this.methodName = fullName;
    // ReturnType() later exposes this value, which is the container's definition, not the method's
    // declared return type.
    this.returnType = container.GetDefinition();
    return true;
  } 

  [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  private void DefineOverride(
      global::Emit.Generated.ProxyTypeBase container) {
    // Only explicit implementations need an explicit method-to-interface mapping. methodBuilder
    // must already exist, so EmitBody must follow CreateMethodSignature.
    if (this.currentMember != null && this.declaringType.IsExplicitImpl) {
      container.Builder.DefineMethodOverride((
                                               System.Reflection.MethodInfo
                                               )this.methodBuilder, 
                                            (System.Reflection.MethodInfo
                                             )(object)this.currentMember.GetMetaInfo());
    }
  } 

  [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public System.Reflection.Emit.MethodBuilder DefineMethodBuilder(
      global::Emit.Generated.ProxyTypeBase container) {
    // A builder can be defined only once; a second call, including a second CreateMethodSignature,
    // throws.
    if (this.methodBuilder != null) {
      throw new Configuration.ConfigurationException();
    }
    methodBuilder = container.Builder.DefineMethod(
                                this.methodName, 
                                this.attributes, 
                                this.Owner.GetCallingConventions());
    return methodBuilder;
  } 

  [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public System.Reflection.Emit.MethodBuilder CreateMethodSignature(
      global::Emit.Generated.ProxyTypeBase container, 
      Signatures.MethodSignature signature) {
    // Creates the builder with the final name and attributes, then fills in the return and
    // parameter types.
    DefineMethodBuilder(container);
    // The return type is the owner's member type, as the System.Type that stands for it.
    methodBuilder.SetReturnType(this.Owner.GetMemberType().ToSystemType());
    methodBuilder.SetParameters(signature.GetSystemTypes());
    return methodBuilder;
  }

  [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public void EmitBody(global::Emit.Generated.ProxyTypeBase container) {
    AttributeTarget block;
    Visitation.EmitContext context;
    ILWriter writer;

    // The override mapping and parameter attributes are applied even for methods without a body.
    this.DefineOverride(container);
    this.Owner.GetParameters().ApplyAttributes(
                                     this.Owner, 
                                     this.MethodBuilder());
    block = this.Owner.GetBlock();
    // Without a block, the method has no body and treeBuilder stays null.
    if (block == null) {
      return;
    }
    context = new Visitation.EmitContext(
            (MemberContexts.VisitContext)(this.Owner), 
            (EmitNodeType)(block), 
            this.Owner.GetMemberType());
    // Resolution failure stops before any IL is written, leaving treeBuilder null so WriteToken
    // skips this method.
    if (!block.Resolve(
            context, 
            this.Owner)) {
      return;
    }
    // The tree builder comes from the declaring type's parent and is kept for WriteToken.
    this.treeBuilder = this.declaringType.Parent.CreateTreeBuilder();
    writer = this.Owner.CreateEmitContext(
                         this.MethodBuilder().GetILGenerator(), 
                         this.treeBuilder);
    block.Emit(
        writer);
  }

  [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public void WriteToken(ModuleArchive.ModuleArchive2 archive) {
    // Null whenever EmitBody returned early, so only methods with emitted bodies get token data.
    if (this.treeBuilder == null) {
      return;
    }
    System.Reflection.Emit.MethodToken token = this.methodBuilder.GetToken();
    int tokenValue = token.Token;
    // The archive records the tree builder's data under the method's integer metadata token.
    this.treeBuilder.RunCore(archive, tokenValue);
  }
}
}
