using System;
using System.Linq.Expressions;

namespace Alrato.Data
{
    /// <summary>
    /// Gets member names from lambdas, so property names in SetProperty/GetProperty calls are
    /// checked by the compiler.
    /// </summary>
    public static class TypeHelper
    {
        /// <summary>
        /// PropertyName&lt;Customer&gt;(c =&gt; c.Name) gives "Name".
        /// </summary>
        public static string PropertyName<T>(Expression<Func<T, object>> selector)
        {
            Expression body = selector.Body;
            // A value-typed property is boxed to object, which wraps it in a Convert node.
            while (body is UnaryExpression && (body.NodeType == ExpressionType.Convert || body.NodeType == ExpressionType.ConvertChecked))
                body = ((UnaryExpression)body).Operand;
            MemberExpression member = body as MemberExpression;
            if (member == null)
                throw new ArgumentException("The expression does not select a property: " + selector, "selector");
            return member.Member.Name;
        }
    }
}
