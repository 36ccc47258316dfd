/*
 * Models a value-type declaration during script compilation, judging by the Struct attribute
 * target and the ValueType owner it sets. ApplyMethodSettings applies marker attributes for the
 * readonly and ref modifiers, then runs the layout cycle check before base registration. The cycle
 * check follows struct-typed fields and their type arguments into other PInvokeMethod definitions
 * through CheckFieldTypeCycle, and the inTransit flag stops it from re-entering a type.
 * WriteDefinition copies a CharSet from one attribute to every nested record. RequiresMarshalling
 * keeps its answer in three flags so the field scan runs at most once and cannot recurse forever.
 */
namespace NativeInterop
{
    public sealed class PInvokeMethod : CilModel.MethodDefinition
    {
        /// <summary>
        /// Holds the cached answer of RequiresMarshalling, but only once unmanagedCheckDone or an
        /// early scan exit has set it.
        /// </summary>
        private bool isUnmanaged;
        private bool unmanagedCheckDone;
        /// <summary>
        /// Set while the instance fields are being scanned, so that a nested query reaching this
        /// type answers true instead of scanning again.
        /// </summary>
        private bool delayedUnmanagedCheck;
        /// <summary>
        /// True while CheckStructCycles is on the stack for this type; a re-entry returns false,
        /// and the caller reads that as a cycle.
        /// </summary>
        private bool inTransit;

        public override System.AttributeTargets GetAttributeTargets()
        {
            return System.AttributeTargets.Struct;
        }

        public override void Accept(App.Visitors.NodeVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override void WriteDefinition(EmitSupport.EmitContext attribute, ModelMethods.AttributeBuilderSource constructor, byte[] data, AttributeEmission.AttributeRegistry registry)
        {
            base.WriteDefinition(attribute, constructor, data, registry);
            // Only the StructLayout attribute gets the CharSet handling; any other attribute is only
            // emitted by the base call.
            if (attribute.AttributeType != registry.StructLayoutAttribute) return;
            var value = attribute.GetNamedValue(Messages.StringTable.GetString(16492));
            if (value == null) return;

            for (int index = 0; index < GetMembers().Count; ++index)
            {
                var record = GetMembers()[index] as RecordModel.RecordDefinition;
                if (record == null) continue;
                // The named value's text is parsed as a CharSet enum name, and Enum.Parse throws
                // if it is not one; every nested record gets the same CharSet.
                record.SetCharSet((System.Runtime.InteropServices.CharSet)System.Enum.Parse(typeof(System.Runtime.InteropServices.CharSet), value.GetValue().ToString()));
            }
        }

        private bool CheckStructCycles()
        {
            // Reaching this type again through its own fields means a layout cycle, and returning
            // false makes the caller report error 523.
            if (inTransit) return false;
            inTransit = true;
            using (var enumerator = GetMembers().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var field = enumerator.Current as AttributeRecords.AccessorMethod;
                    if (field == null) continue;
                    var fieldType = field.GetSpec().GetMemberType();
                    if (!fieldType.IsStruct()) continue;
                    if (fieldType is FieldDescriptor) continue;

                    // Type arguments are checked as well, so a field of type S<T> whose T leads
                    // back here is caught; the break reports only the first failing argument.
                    ModelTypes.TypeInfo[] typeArguments = fieldType.GetTypeArguments();
                    for (int index = 0; index < typeArguments.Length; ++index)
                    {
                        if (!CheckFieldTypeCycle(typeArguments[index]))
                        {
                            GetReport().Error(523, field.GetLocation(), Messages.StringTable.GetString(33712), field.MapName(), fieldType.MapName());
                            break;
                        }
                    }

                    // Only a static field of exactly this type is skipped; a static field of
                    // another struct is still followed.
                    if (field.IsStatic() && fieldType == GetCurrentType()) continue;
                    if (CheckFieldTypeCycle(fieldType)) continue;

                    GetReport().Error(523, field.GetLocation(), Messages.StringTable.GetString(33712), field.MapName(), fieldType.MapName());
                    // The break stops the walk after the first error for this type.
                    break;
                }
            }
            // The flag is cleared so that later checks from other types are not mistaken for
            // cycles; the outer call returns true, and any errors go only through the report.
            inTransit = false;

            return true;
        }

        private static bool CheckFieldTypeCycle(object type)
        {
            var definition = ((ModelTypes.TypeInfo)type).GetMemberDefinition() as PInvokeMethod;
            // A type with no PInvokeMethod definition cannot take part in a cycle.
            if (definition == null) return true;
            return definition.CheckStructCycles();
        }

        protected override bool PrepareRecords()
        {
            var result = base.PrepareRecords();
            // A default constructor is generated when primary constructor parameters exist, or
            // when fields have initializers and no parameterless instance constructor is declared.
            if (GetPrimaryConstructorParameters() != null || (initializedFields != null && HasUserDefaultConstructor() == false))
            {
                generatedConstructor = DefineDefaultConstructor(false);
                generatedConstructor.Define();
            }
            return result;
        }

        public override void ApplyMethodSettings()
        {
            if ((GetModifiers() & ModifierFlags.ModifierFlags.READONLY) != 0) GetModule().GetPredefinedAttributes().IsReadOnlyAttribute.ApplyToType(Builder);
            if ((GetModifiers() & ModifierFlags.ModifierFlags.REF) != 0) GetModule().GetPredefinedAttributes().IsByRefLikeAttribute.ApplyToType(Builder);
            CheckStructCycles();
            base.ApplyMethodSettings();
        }

        public bool IsMarked()
        {
            return unmanagedCheckDone;
        }

        private bool HasUserDefaultConstructor()
        {
            // The search runs over the partial container, so constructors from every partial
            // declaration count.
            foreach (var member in GetPartialContainer().GetMembers())
            {
                var constructor = member as AttributeModel.BindingOptions;
                if (constructor == null) continue;
                if (constructor.IsStatic()) continue;
                if (constructor.GetParameters().IsEmpty() == false) continue;
                return true;
            }
            return false;
        }

        public override bool RequiresMarshalling()
        {
            if (unmanagedCheckDone) return isUnmanaged;
            if (delayedUnmanagedCheck) return true;
            var container = ModuleRegistry.GetPartialContainer();
            // In a generic context the check is marked done and the method returns false, leaving
            // isUnmanaged unset.
            if (container != null && container.IsGenericContext())
            {
                unmanagedCheckDone = true;
                return false;
            }
            if (HasInstanceFields())
            {
                delayedUnmanagedCheck = true;
                using (var enumerator = GetMembers().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        var field = enumerator.Current as AttributeRecords.AccessorMethod;
                        if (field == null) continue;
                        if (field.IsStatic()) continue;
                        ModelTypes.TypeInfo fieldType = field.GetMemberType();
                        // An unresolved field type returns true and leaves delayedUnmanagedCheck
                        // set, so later calls also return true at the earlier check without
                        // scanning again.
                        if (fieldType == null) return true;
                        if (fieldType.IsUnmanaged()) continue;

                        // The first managed instance field decides the result: the answer false is
                        // cached, because isUnmanaged stays false.
                        unmanagedCheckDone = true;
                        return false;
                    }
                }
                unmanagedCheckDone = true;
            }
            // Reached when there are no instance fields or when every instance field type is
            // unmanaged.
            isUnmanaged = true;
            return true;
        }

        protected override ModelTypes.TypeInfo[] GetInterfaces(out Syntax.ExpressionNode baseClass)
        {
            ModelTypes.TypeInfo[] interfaces = base.GetInterfaces(out baseClass);
            // A ref declaration that also has an interface list gets error 8343.
            if (interfaces != null && (GetModifiers() & ModifierFlags.ModifierFlags.REF) != 0)
            {
                GetReport().ReportError(8343, GetLocation(), Messages.StringTable.GetString(33854), MapName());
            }
            // Owner is always set to ValueType, whatever bases were written.
            Owner = GetCompiler().GetBuiltinTypes().ValueType;
            return interfaces;
        }
    }
}
