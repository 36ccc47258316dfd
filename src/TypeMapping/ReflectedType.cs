/*
 * Adapts a System.Type, held in the inherited member field, to the compiler's type model. It
 * answers name, namespace, assembly and interface queries and keeps a member table set from
 * outside. LoadMembers reads the type's declared members by reflection in one pass: it registers
 * nested types first, then builds entities for methods and constructors. It records method
 * entities in a map so that later events and properties can find their accessor entities, and it
 * attaches a same-named field to each event. The static ReportUnresolvedTypes sends one diagnostic
 * for each binding whose type fails the sink's check, choosing the message from the type's
 * assembly and source flags. Four getters share attributeCache and call LoadAttributes first
 * whenever it is still null.
 */
namespace TypeMapping
{
    /// <summary>
    /// Every cast of this.member to System.Type below assumes the base was built with the Type
    /// passed to the constructor.
    /// </summary>
    internal partial class ReflectedType : Attributes.Base.MemberBase, TypeDefinitions.FieldSource, DefinitionAttributes.ICustomAttributes
    {
        /// <summary>
        /// Null until SetMembers runs; GetMemberCount reports null as zero, and MemberName strips
        /// the generic suffix only once this is non-null.
        /// </summary>
        private TreeModel.TreeNode[] members;
        /// <summary>
        /// Filled on the first MemberName call and never cleared, so a SetMembers call made after
        /// that does not change the cached name.
        /// </summary>
        private string cachedName;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ReflectedType(System.Type type, ImportContexts.PatchInfo patchInfo) : base(type, patchInfo)
        {
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialNameAttribute]
        public AssemblyHandles.AssemblyHandle Assembly()
        {
            // Maps the reflection assembly of the type's module to the resolver's assembly object;
            // IsInternalsVisibleTo repeats the same lookup.
            return this.typeResolver.ImportAssembly(this.member.Module.Assembly);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialNameAttribute]
        bool TypeDefinitions.FieldSource.IsComImport()
        {
            // Type.IsImport is true when the type carries ComImportAttribute.
            return ((System.Type)this.member).IsImport;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialNameAttribute]
        bool TypeDefinitions.FieldSource.I2Zaox1gQlR()
        {
            return false;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialNameAttribute]
        bool TypeDefinitions.FieldSource.UnjaosJJmqj()
        {
            // Constant false for reflected types; in ReportUnresolvedTypes this sends a
            // ReflectedType source to the code 12 or 7069 branch, never 1070 or 731.
            return false;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialNameAttribute]
        bool TypeDefinitions.FieldSource.sfSaoLNIOUS()
        {
            return false;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialNameAttribute]
        public override string MemberName()
        {
            // The name is computed once; the null check makes every later call return the same
            // string.
            if(this.cachedName == null)
            {
                this.cachedName = base.MemberName();
                if(this.members != null)
                {
                    int index = this.cachedName.IndexOf('`');
                    // Example: base name "List`1" with members set becomes "List". Because the
                    // test is index > 0, a name without a backtick (index −1) or one that starts
                    // with a backtick keeps its full text.
                    if(index > 0)
                    {
                        this.cachedName = this.cachedName.Substring(0, index);
                    }
                }
            }
            return this.cachedName;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialNameAttribute]
        public string GetNamespace()
        {
            return ((System.Type)this.member).Namespace;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialNameAttribute]
        public int GetMemberCount()
        {
            // An unloaded table counts as zero members, while GetMembers returns null for the same
            // state.
            if(this.members == null)
            {
                return 0;
            }
            return this.members.Length;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialNameAttribute]
        public TreeModel.TreeNode[] GetMembers()
        {
            return this.members;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialNameAttribute]
        public void SetMembers(TreeModel.TreeNode[] value)
        {
            // Stores the array reference as given, with no copy, and does not reset cachedName.
            this.members = value;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CollectInterfaces(ModelTypes.TypeInfo target)
        {
            // GetInterfaces returns inherited interfaces as well as those declared directly, so
            // the target receives the full set.
            System.Type[] interfaces = ((System.Type)this.member).GetInterfaces();
            if(interfaces.Length == 0)
            {
                return;
            }
            for(int i = 0;i < interfaces.Length;i++)
            {
                System.Type interfaceType = interfaces[i];
                // Each interface goes through the resolver's ImportType mapping before
                // JmHaqcaPcqO adds it to the target, one call per interface.
                target.JmHaqcaPcqO(this.typeResolver.ImportType(interfaceType));
            }
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReportUnresolvedTypes(object context, System.Collections.Generic.List<Bindings.TypeBinding> bindings, Context.SourceLocation location)
        {
            // The context must be a LAGbpMl7ehLMrm3ihES.BindingContext, or this cast throws before
            // any binding is examined; the sink is reached through a chain of calls on it.
            Sinks.DiagnosticSink sink = ((LAGbpMl7ehLMrm3ihES.BindingContext)context).GetCompilationContext().FindModule().O2unWMou62();
            for(int i = 0;i < bindings.Count;i++)
            {
                ModelTypes.TypeInfo type = bindings[i].Type;
                // Bindings whose type source passes the sink's SeenBefore check are skipped
                // without a report.
                if(!sink.GetReportedSet().SeenBefore(type.AMN4uXapeNY()))
                {
                    string typeName = type.GetName();
                    ModelMembers.ArrayNode target = bindings[i].GetTarget();
                    // Targets already of kind MissingType are not passed to BbP4BXOnDa0 again, but
                    // a diagnostic is still issued for them below.
                    if(target.EXT02dbFP2 != MemberKinds.TypeKind.MissingType)
                    {
                        sink.BbP4BXOnDa0(target);
                    }
                    TypeDefinitions.FieldSource source = type.AMN4uXapeNY();
                    // A type from the context's own GetCompiledAssembly assembly gets code 1683 with only
                    // the type name. Otherwise eqfaMkQOdMB on the assembly and UnjaosJJmqj on the
                    // source choose among 1070, 12, 731 and 7069, and each of these also receives
                    // the assembly's GetFullName text.
                    if(source.Assembly() == ((LAGbpMl7ehLMrm3ihES.BindingContext)context).GetCompilationContext().GetCompiledAssembly())
                    {
                        sink.QtI4BKvky1N(1683, location, Messages.StringTable.XXj41KveaYT(134472), typeName);
                    }
                    else
                    {
                        if(source.Assembly().eqfaMkQOdMB())
                        {
                            if(source.UnjaosJJmqj())
                            {
                                sink.h494BMUOpMm(1070, location, Messages.StringTable.XXj41KveaYT(134706), typeName, source.Assembly().GetFullName());
                            }
                            else
                            {
                                sink.h494BMUOpMm(12, location, Messages.StringTable.XXj41KveaYT(134946), typeName, source.Assembly().GetFullName());
                            }
                        }
                        else
                        {
                            if(source.UnjaosJJmqj())
                            {
                                sink.h494BMUOpMm(731, location, Messages.StringTable.XXj41KveaYT(135170), typeName, source.Assembly().GetFullName());
                            }
                            else
                            {
                                // type.AMN4uXapeNY() is the same call that produced source, so
                                // this reads the same assembly text as the other branches.
                                sink.h494BMUOpMm(7069, location, Messages.StringTable.XXj41KveaYT(135324), typeName, type.AMN4uXapeNY().Assembly().GetFullName());
                            }
                        }
                    }
                }
            }
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ModelTypes.TypeInfo GetDeclaringType()
        {
            // This getter and the three below share the same pattern: the first access calls
            // LoadAttributes, and later accesses read the existing attributeCache directly.
            if(this.attributeCache == null)
            {
                this.LoadAttributes();
            }
            return this.attributeCache.DeclaringType;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ModelTypes.TypeInfo GetElementType()
        {
            if(this.attributeCache == null)
            {
                this.LoadAttributes();
            }
            return this.attributeCache.ElementType;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetLookupName()
        {
            if(this.attributeCache == null)
            {
                this.LoadAttributes();
            }
            return this.attributeCache.DefaultMemberName;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.AttributeUsageAttribute GetAttributeUsage(ComparisonSupport.CustomAttributeBase attribute)
        {
            if(this.attributeCache == null)
            {
                this.LoadAttributes();
            }
            return this.attributeCache.AttributeUsage;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool TypeDefinitions.FieldSource.IsInternalsVisibleTo(AssemblyHandles.AssemblyHandle assembly)
        {
            // Returns true when the given assembly is this type's own assembly object, tested with
            // == first, or when GrantsInternalsAccessTo on the own assembly accepts it.
            AssemblyHandles.AssemblyHandle own = this.typeResolver.ImportAssembly(this.member.Module.Assembly);
            return own == assembly || own.GrantsInternalsAccessTo(assembly);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LoadMembers(ModelTypes.TypeInfo typeInfo, bool nestedOnly, ref MemberTables.BindingContext context)
        {
            // When typeInfo.TG50xXI5Fb() and the resolver flag IgnoresPrivateMembers both hold, context is
            // replaced by the shared Empty value and no member is read.
            if(typeInfo.TG50xXI5Fb() && this.typeResolver.IgnoresPrivateMembers())
            {
                context = MemberTables.BindingContext.Empty;
                return;
            }
            System.Type type = (System.Type)this.member;
            System.Collections.Generic.Dictionary<System.Reflection.MethodBase, ModelMethods.AttributeBuilderSource> accessors = null;
            System.Collections.Generic.List<ImportedEvents.ImportedEvent> pendingEvents = null;
            System.Reflection.MemberInfo[] allMembers;
            try
            {
                // This flag set returns every member declared directly on this type, at any
                // visibility, static or instance, and none inherited from base types.
                allMembers = type.GetMembers(System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            }
            catch(System.Exception ex)
            {
                // A reflection failure is rethrown as ConfigurationException carrying the type
                // name and its assembly's GetFullName text, with the original exception inside.
                throw new Configuration.ConfigurationException(ex, Messages.StringTable.XXj41KveaYT(135500), new object[]
                {
                    typeInfo.GetName(),
                    typeInfo.AMN4uXapeNY().Assembly().GetFullName()
                });
            }
            // The nested-type passes run only when the caller passes a null context; a context
            // supplied by the caller skips both loops and keeps whatever it already holds.
            if(context == null)
            {
                context = new MemberTables.BindingContext(allMembers.Length);
                for(int i = 0;i < allMembers.Length;i++)
                {
                    if(allMembers[i].MemberType != System.Reflection.MemberTypes.NestedType)
                    {
                        continue;
                    }
                    System.Type nestedType = (System.Type)allMembers[i];
                    // Private nested types are skipped under the resolver flag IgnoresPrivateMembers; the
                    // second loop repeats this test, so both loops cover the same set of types.
                    if((nestedType.Attributes & System.Reflection.TypeAttributes.VisibilityMask) == System.Reflection.TypeAttributes.NestedPrivate && this.typeResolver.IgnoresPrivateMembers())
                    {
                        continue;
                    }
                    ModelMembers.ArrayNode nestedEntity;
                    try
                    {
                        nestedEntity = this.typeResolver.v3x44nn6tv7(nestedType, typeInfo);
                    }
                    catch(System.Exception ex)
                    {
                        // A resolver failure for a nested type is wrapped with that type's full
                        // name and the assembly text of the outer type.
                        throw new Configuration.ConfigurationException(ex, Messages.StringTable.XXj41KveaYT(135580), new object[]
                        {
                            nestedType.FullName,
                            typeInfo.AMN4uXapeNY().Assembly().GetFullName()
                        });
                    }
                    context.dEs4lM6TlW7(nestedEntity);
                }
                // Second pass: AttachBaseTypes runs on each nested type only after the first loop has
                // added every nested entity to the context.
                for(int i = 0;i < allMembers.Length;i++)
                {
                    if(allMembers[i].MemberType != System.Reflection.MemberTypes.NestedType)
                    {
                        continue;
                    }
                    System.Type nestedType = (System.Type)allMembers[i];
                    if((nestedType.Attributes & System.Reflection.TypeAttributes.VisibilityMask) == System.Reflection.TypeAttributes.NestedPrivate && this.typeResolver.IgnoresPrivateMembers())
                    {
                        continue;
                    }
                    this.typeResolver.AttachBaseTypes(nestedType);
                }
            }
            // When typeInfo.PsY4ast5FQX() holds, its existing children are added to the context as
            // well, whether the context is new or supplied by the caller.
            if(typeInfo.PsY4ast5FQX() && typeInfo.GetChildren() != null)
            {
                foreach(ModelTypes.TypeInfo child in typeInfo.GetChildren())
                {
                    context.BYs4lnKoHMY(child);
                }
            }
            // With nestedOnly set, loading ends after nested types and children, before any
            // method, event, field or property is read.
            if(nestedOnly)
            {
                return;
            }
            // Single pass in reflection order. Events and properties can only find accessor
            // entities recorded earlier in this pass, so an event or property listed before its
            // accessors finds nothing and is skipped.
            for(int i = 0;i < allMembers.Length;i++)
            {
                System.Reflection.MemberInfo memberInfo = allMembers[i];
                System.Reflection.MemberTypes memberType = memberInfo.MemberType;
                ModelMembers.ArrayNode entity;
                if(memberType == System.Reflection.MemberTypes.Constructor || memberType == System.Reflection.MemberTypes.Method)
                {
                    // Constructors are skipped entirely when typeInfo.PsY4ast5FQX() holds.
                    if(memberType == System.Reflection.MemberTypes.Constructor && typeInfo.PsY4ast5FQX())
                    {
                        continue;
                    }
                    System.Reflection.MethodBase method = (System.Reflection.MethodBase)memberInfo;
                    System.Reflection.MethodAttributes attributes = method.Attributes;
                    // Private methods are filtered further. Under the resolver flag all of them
                    // are dropped. Otherwise a method is dropped if it has the flag set in
                    // explicitImplementation, or if its custom attributes pass the
                    // PatchInfo.HasAttributeNamed test.
                    if((attributes & System.Reflection.MethodAttributes.MemberAccessMask) == System.Reflection.MethodAttributes.Private)
                    {
                        if(this.typeResolver.IgnoresPrivateMembers())
                        {
                            continue;
                        }
                        System.Reflection.MethodAttributes explicitImplementation = System.Reflection.MethodAttributes.Final | System.Reflection.MethodAttributes.Virtual | System.Reflection.MethodAttributes.HideBySig | System.Reflection.MethodAttributes.NewSlot;
                        // All four flags must be present; for example, a private virtual method
                        // without NewSlot is kept.
                        if((attributes & explicitImplementation) == explicitImplementation)
                        {
                            continue;
                        }
                        if(ImportContexts.PatchInfo.HasAttributeNamed(System.Reflection.CustomAttributeData.GetCustomAttributes(method), Messages.StringTable.XXj41KveaYT(22116), ImportContexts.PatchInfo.AttributeNameComparison))
                        {
                            continue;
                        }
                    }
                    entity = this.typeResolver.ImportMethod(method, typeInfo);
                    // Only entities of kind Method for which op70gVYNOR() is false are recorded as
                    // possible accessors. Every built method or constructor entity still reaches
                    // the context check at the end of the loop.
                    if(entity.EXT02dbFP2 == MemberKinds.TypeKind.Method && !entity.op70gVYNOR())
                    {
                        if(accessors == null)
                        {
                            accessors = new System.Collections.Generic.Dictionary<System.Reflection.MethodBase, ModelMethods.AttributeBuilderSource>(ReferenceComparers.ReferenceComparer<System.Reflection.MethodBase>.Instance);
                        }
                        // Dictionary.Add throws if the same MethodBase key is added twice.
                        accessors.Add(method, (ModelMethods.AttributeBuilderSource)entity);
                    }
                }
                else if(memberType == System.Reflection.MemberTypes.Event)
                {
                    // With no recorded methods no accessor can match, so the event is skipped.
                    if(accessors == null)
                    {
                        continue;
                    }
                    System.Reflection.EventInfo eventInfo = (System.Reflection.EventInfo)memberInfo;
                    ModelMethods.AttributeBuilderSource adder = null;
                    ModelMethods.AttributeBuilderSource remover = null;
                    // The argument true lets GetAddMethod and GetRemoveMethod return non-public
                    // accessors as well.
                    System.Reflection.MethodInfo accessor = eventInfo.GetAddMethod(true);
                    if(accessor != null)
                    {
                        accessors.TryGetValue(accessor, out adder);
                    }
                    accessor = eventInfo.GetRemoveMethod(true);
                    if(accessor != null)
                    {
                        accessors.TryGetValue(accessor, out remover);
                    }
                    // An event is built only when both its add and remove accessors map to
                    // recorded entities; a missing or filtered accessor drops the whole event.
                    if(adder == null || remover == null)
                    {
                        continue;
                    }
                    ImportedEvents.ImportedEvent eventEntity = this.typeResolver.ImportEvent(eventInfo, typeInfo, adder, remover);
                    // Unless the resolver flag is set, the event waits in pendingEvents to be
                    // paired with a field of the same name later in the pass.
                    if(!this.typeResolver.IgnoresPrivateMembers())
                    {
                        if(pendingEvents == null)
                        {
                            pendingEvents = new System.Collections.Generic.List<ImportedEvents.ImportedEvent>();
                        }
                        pendingEvents.Add(eventEntity);
                    }
                    entity = eventEntity;
                }
                else if(memberType == System.Reflection.MemberTypes.Field)
                {
                    System.Reflection.FieldInfo field = (System.Reflection.FieldInfo)memberInfo;
                    entity = this.typeResolver.ImportField(field, typeInfo);
                    // The resolver may decline a field by returning null, in which case nothing is
                    // added for it.
                    if(entity == null)
                    {
                        continue;
                    }
                    // Example: pending event "Clicked" and field "Clicked". The field entity is
                    // attached through SetBackingField, the event leaves the list, and the field is
                    // not added to the context. Each event takes at most one field, and only a
                    // field listed after the event can match.
                    if(pendingEvents != null)
                    {
                        bool linked = false;
                        for(int n = 0;n < pendingEvents.Count;n++)
                        {
                            ImportedEvents.ImportedEvent pendingEvent = pendingEvents[n];
                            if(pendingEvent.MemberName() == field.Name)
                            {
                                // The field entity must be a ModelFields.CallbackHandle,
                                // or this cast throws.
                                pendingEvent.SetBackingField((ModelFields.CallbackHandle)entity);
                                pendingEvents.RemoveAt(n);
                                linked = true;
                                break;
                            }
                        }
                        if(linked)
                        {
                            continue;
                        }
                    }
                }
                else if(memberType == System.Reflection.MemberTypes.Property)
                {
                    // As with events, properties need methods recorded earlier in this pass.
                    if(accessors == null)
                    {
                        continue;
                    }
                    System.Reflection.PropertyInfo property = (System.Reflection.PropertyInfo)memberInfo;
                    ModelMethods.AttributeBuilderSource getter = null;
                    ModelMethods.AttributeBuilderSource setter = null;
                    System.Reflection.MethodInfo accessor = property.GetGetMethod(true);
                    if(accessor != null)
                    {
                        accessors.TryGetValue(accessor, out getter);
                    }
                    accessor = property.GetSetMethod(true);
                    if(accessor != null)
                    {
                        accessors.TryGetValue(accessor, out setter);
                    }
                    // A property is kept when either its getter or its setter maps to a recorded
                    // entity, unlike events, which need both accessors.
                    if(getter == null && setter == null)
                    {
                        continue;
                    }
                    try
                    {
                        entity = this.typeResolver.ImportProperty(property, typeInfo, getter, setter);
                    }
                    catch(System.Exception ex)
                    {
                        // A resolver failure is wrapped with the property name and the owning type
                        // name.
                        throw new Configuration.ConfigurationException(ex, Messages.StringTable.XXj41KveaYT(135674), new object[]
                        {
                            property.Name,
                            typeInfo.GetName()
                        });
                    }
                    // The resolver may decline the property by returning null, in which case
                    // nothing is added for it.
                    if(entity == null)
                    {
                        continue;
                    }
                }
                else if(memberType == System.Reflection.MemberTypes.NestedType)
                {
                    // Nested types were handled before the nestedOnly check, so this loop ignores
                    // them.
                    continue;
                }
                else
                {
                    // Any member kind not handled above stops the whole load with
                    // NotImplementedException naming that member.
                    throw new System.NotImplementedException(memberInfo.ToString());
                }
                // An entity is added unless Cwo0KLkCE7() holds on it while typeInfo.PsY4ast5FQX()
                // also holds; for methods this covers accessor entities too.
                if(!entity.Cwo0KLkCE7() || !typeInfo.PsY4ast5FQX())
                {
                    context.dEs4lM6TlW7(entity);
                }
            }
        }
    }
}
