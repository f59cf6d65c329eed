using System;

namespace Common.Annotations
{
    /// <summary>
    /// Marks the method that raises PropertyChanged (for code analysis); the optional parameter
    /// names the method's property-name parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
        public NotifyPropertyChangedInvocatorAttribute()
        {
        }

        public NotifyPropertyChangedInvocatorAttribute(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; }
    }
}
