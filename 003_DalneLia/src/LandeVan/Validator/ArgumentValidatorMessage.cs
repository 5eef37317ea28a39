/*
 * Holds the shared prefix that casting validators put before the failed value in their messages.
 */
namespace DalneLia.LandeVan.Validator
{
    public static class ArgumentValidatorMessage
    {
        public static string DefaultCastingFailedMessage => "Cannot cast from";
    }
}
