/*
 * Holds three settable values and tells whether a completed result is available; the properties
 * only store and return what was set.
 */
using System.Runtime.CompilerServices;

namespace Awaiting
{
    public class ResultAwaiter
    {
        private ModelProperties.PropertyDefinition isCompleted;
        private ModelMethods.AttributeBuilderSource result;
        private bool notifyCompletion;

        public ModelProperties.PropertyDefinition IsCompleted
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return isCompleted;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                isCompleted = value;
            }
        }

        public ModelMethods.AttributeBuilderSource GetResult
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return result;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                result = value;
            }
        }

        public bool INotifyCompletion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return notifyCompletion;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                notifyCompletion = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasCompletedResult()
        {
            // True only when IsCompleted and GetResult are both non-null and
            // IsCompleted.HasGetter() returns true; the INotifyCompletion flag plays no part.
            return IsCompleted != null && GetResult != null && IsCompleted.HasGetter();
        }
    }
}
