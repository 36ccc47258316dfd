/*
 * A parameter of a method whose body moved into a generated class (an iterator or a closure
 * storey): the field of that class that holds the parameter's value, and whether the body assigns
 * the parameter. A copy gets a field of its own, of the same type, under another name.
 */
namespace ParameterBinding
{
    public class ParameterHandler
    {
        public readonly AttributeRecords.AccessorMethod Field;

        private readonly Scopes.EmitScope scope;

        /// <summary>
        /// The parameter's value in the method the body came from; a copy reads the original's.
        /// </summary>
        private readonly ExpressionModel.Expression2 parameter;

        /// <summary>
        /// True when the body assigns the parameter, so that an enumerable's GetEnumerator must
        /// start each enumerator from a copy of the original value.
        /// </summary>
        private bool isEnabled;

        public ParameterHandler(Scopes.EmitScope scope, AttributeRecords.AccessorMethod field, ExpressionModel.Expression2 parameter, bool isAssigned)
        {
            this.scope = scope;
            Field = field;
            this.parameter = parameter;
            isEnabled = isAssigned;
        }

        /// <summary>
        /// A copy of source: a new field of the same type on the same class, named name.
        /// </summary>
        public ParameterHandler(ParameterHandler source, string name)
            : this(source.scope, source.scope.AddField(name, source.Field.uNqWwtTFyI()), source.parameter, source.isEnabled)
        {
        }

        public bool GetIsEnabled()
        {
            return isEnabled;
        }

        /// <summary>
        /// Stores the parameter's value into the field of instance.
        /// </summary>
        /// <summary>
        /// Stores the parameter's value into the field of instance; a null instance is the one
        /// already on the stack.
        /// </summary>
        public void EmitStore(ILWriting.ILWriter writer, ExpressionModel.Expression2 instance)
        {
            if (instance != null)
            {
                instance.Emit(writer);
            }
            parameter.Emit(writer);
            writer.EmitField(System.Reflection.Emit.OpCodes.Stfld, Field.GetFieldInfo());
        }
    }
}
