using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace RalleVan.Common
{
    /// <summary>
    /// Base for plain bindable objects such as TreeItem: raises PropertyChanged with the name of
    /// the property given as a lambda, the same way FileProgressControl and FolderDisplayControl
    /// do.
    /// </summary>
    public abstract class NotifiableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes the property as a lambda such as () =&gt; Name, so the raised name follows the
        /// property through renames. A conversion node wraps the member when the lambda's result
        /// type differs from the property type; any body that is neither a member access nor
        /// such a conversion throws InvalidCastException.
        /// </summary>
        protected void NotifyPropertyChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            var lambda = (LambdaExpression)property;
            MemberExpression memberExpression;

            if (lambda.Body is UnaryExpression)
            {
                var unaryExpression = (UnaryExpression)lambda.Body;
                memberExpression = (MemberExpression)unaryExpression.Operand;
            }
            else
            {
                memberExpression = (MemberExpression)lambda.Body;
            }

            OnPropertyChanged(memberExpression.Member.Name);
        }

        private void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps the null check and the call on the same delegate, even if the
            // last handler is removed in between from another thread.
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
