/*
 * Holds one constant: the namespace URI string used by the services.
 */
namespace AutomationMachine.Data
{
    public class ServiceConstants
    {
        public const string Namespace =
            "http://www.product.example/services";
    }
}
