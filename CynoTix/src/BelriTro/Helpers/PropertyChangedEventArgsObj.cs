/*
 * Property-change event arguments that also carry an arbitrary object alongside the property name.
 */
namespace BelriTro.Helpers
{
    public class PropertyChangedEventArgsObj : System.ComponentModel.PropertyChangedEventArgs
    {
        public object Obj;

        public PropertyChangedEventArgsObj(string propertyName, object obj) : base(propertyName)
        {
            Obj = obj;
        }
    }
}
