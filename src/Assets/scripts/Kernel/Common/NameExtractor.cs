using System;
using System.Linq.Expressions;

namespace Assets.scripts.Kernel.Common
{
    /// <summary>
    /// Gives the name of the property that an expression such as gs => gs.DisplaysAds reads.
    /// </summary>
    public static class NameExtractor
    {
        public static string Extract<T>(Expression<Func<T, object>> expression)
        {
            var body = expression.Body;
            var conversion = body as UnaryExpression;
            if (conversion != null)
            {
                body = conversion.Operand;
            }
            return ((MemberExpression)body).Member.Name;
        }
    }
}
