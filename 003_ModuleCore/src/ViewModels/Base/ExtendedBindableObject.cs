/*
 * Raises property change notifications from a lambda such as () => Name instead of a string.
 * GetMemberInfo pulls the referenced member out of the lambda, and its name is passed to
 * OnPropertyChanged.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

using Xamarin.Forms;

namespace Module.Core.ViewModels.Base
{
    public abstract class ExtendedBindableObject : BindableObject
    {
        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var name = GetMemberInfo(property).Name;
            OnPropertyChanged(name);
        }

        private MemberInfo GetMemberInfo(Expression expression)
        {
            MemberExpression operand;
            LambdaExpression lambdaExpression = (LambdaExpression)expression;
            // A UnaryExpression body appears when the member's value is converted to T. Any body
            // that is not a member access, directly or inside that conversion, throws
            // InvalidCastException.
            if (lambdaExpression.Body is UnaryExpression)
            {
                UnaryExpression unaryExpression = (UnaryExpression)lambdaExpression.Body;
                operand = (MemberExpression)unaryExpression.Operand;
            }
            else
            {
                operand = (MemberExpression)lambdaExpression.Body;
            }

            return operand.Member;
        }
    }
}
