/*
 * Gets a member's name from a lambda, so () => item.Name yields "Name", and serializes any
 * serializable object into a byte array with BinaryFormatter.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace AutomationMachine.Data
{
    public static class ObjectUtils
    {
        public static string GetPropertyName<T>(Expression<Func<T>> propertyLambda)
        {
            // Only a member access body qualifies. A method call, or a value-type property wrapped
            // in a Convert node because T is object, fails the cast and throws.
            var body = propertyLambda.Body as MemberExpression;
            if (body == null) throw new ArgumentException("You must pass a lambda of the form: '() => Class.Property' or '() => object.Property'");
            return body.Member.Name;
        }

        // Convert an object to a byte array
        public static byte[] ToByteArray(this Object obj)
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (var ms = new MemoryStream())
            {
                bf.Serialize(ms, obj);
                return ms.ToArray();
            }
        }
    }
}
