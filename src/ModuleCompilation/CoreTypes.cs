/*
 * The compilation's well-known types (object, string, void, the primitives, delegates, the
 * async and iterator interfaces...), filled in when the core library is imported and read by
 * name wherever the compiler needs one of them.
 */
using ModelTypes;

namespace ModuleCompilation
{
    public class CoreTypes
    {
        public TypeInfo Object;
        public TypeInfo EnumType;
        public TypeInfo ValueType;
        public TypeInfo StageNodeAa;
        public WellKnownTypeLookups.LazySymbol Nullable;
        public TypeInfo ContainerType;
        public TypeInfo CollectionEntry;
        public TypeInfo SecondaryEntry;
        public TypeInfo SequenceEntry;
        public TypeInfo Void;
        public TypeInfo Int32;
        public TypeInfo BoxedType;
        public TypeInfo ArrayBaseType;
        public TypeInfo NiO4qtMor7T;
        public TypeInfo pBA4qUbktL1;
        public TypeInfo avJ4KWbGwd5;
        public TypeInfo Bsy4KYVXMSH;
        public FieldDescriptor FUE4Kln6Co9;
        public TypeInfo HkO4KD7DopU;
        public TypeInfo LUS4KdcQtlO;
        public TypeInfo IEnumerableType;
        public TypeInfo OgT4qAG1AOe;
        public TypeInfo Pyc4qzLrQc5;
        public TypeInfo IEnumeratorType;
        public TypeInfo SiV4K3rNxfN;
        public TypeInfo SkL4qL18Unc;
        public TypeInfo StageNodeA;
        public TypeInfo StageNodeT;
        public TypeInfo TkN4K4He9Ca;
        public TypeInfo UM74KJEnduU;
        public TypeInfo VNT4qQLZ6ef;
        public TypeInfo db14qSx8iKE;
        public TypeInfo h6S4KXpChm4;
        public TypeInfo ihe4qkBJdTu;
        public TypeInfo kBQ4qpukG9W;
        public TypeInfo mby4qojhlie;
        public TypeInfo FunctionType;
        public TypeInfo DynamicType;
        public TypeInfo ActionType;
        public TypeInfo FuncType;

        /// <summary>
        /// System.Type, the type of a typeof value, and the reflection types of a method and of a
        /// constructor taken as a value (expression trees name the members they call by them).
        /// </summary>
        public TypeInfo SystemType;
        public WellKnownTypeLookups.LazySymbol MethodInfoType;
        public WellKnownTypeLookups.LazySymbol ConstructorInfoType;

        /// <summary>
        /// Types that may be missing from the referenced core library (async builders and
        /// interfaces, formattable strings...): looked up by name on first use.
        /// </summary>
        public WellKnownTypeLookups.LazySymbol AsyncStateMachine;
        public WellKnownTypeLookups.LazySymbol NotifyCompletion;
        public WellKnownTypeLookups.LazySymbol CriticalNotifyCompletion;
        public WellKnownTypeLookups.LazySymbol VoidMethodBuilder;
        public WellKnownTypeLookups.LazySymbol TaskMethodBuilder;
        public WellKnownTypeLookups.LazySymbol GenericTaskMethodBuilder;
        public WellKnownTypeLookups.LazySymbol Task;
        public WellKnownTypeLookups.LazySymbol mRo4KvLqH67;
        public WellKnownTypeLookups.LazySymbol IAsyncResultType;
        public WellKnownTypeLookups.LazySymbol AsyncCallbackType;
        public WellKnownTypeLookups.LazySymbol GenericIEnumerableType;
        public WellKnownTypeLookups.LazySymbol GenericIEnumeratorType;
        public WellKnownTypeLookups.LazySymbol NotSupportedExceptionType;
        public WellKnownTypeLookups.LazySymbol gxm4MY9AKOV;
        public WellKnownTypeLookups.LazySymbol FormattableStringType;

        /// <summary>
        /// The value tuple types of one to seven elements, by element count - 1 (a tuple type
        /// written as a group of n elements takes Parameters[n - 1]).
        /// </summary>
        public WellKnownTypeLookups.LazySymbol[] Parameters = new WellKnownTypeLookups.LazySymbol[7];

        /// <summary>
        /// Other names of Int32 and Void: one type, one field.
        /// </summary>
        public TypeInfo Int32Type
        {
            get { return Int32; }
            set { Int32 = value; }
        }

        public TypeInfo IntType
        {
            get { return Int32; }
            set { Int32 = value; }
        }

        public TypeInfo VoidType
        {
            get { return Void; }
            set { Void = value; }
        }

        public TypeInfo GetObjectType()
        {
            return Object;
        }

        /// <summary>
        /// The Nullable<T> definition.
        /// </summary>
        public TypeInfo GetNullableType()
        {
            return Nullable == null ? null : Nullable.GetOrResolveTarget();
        }

        public TypeInfo ObjectType
        {
            get { return Object; }
            set { Object = value; }
        }
    }
}
