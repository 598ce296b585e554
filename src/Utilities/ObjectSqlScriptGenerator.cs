/*
 * Declares a generic class with type parameter T and no members.
 */
namespace AzureStorageManager.Utilities
{
    class ObjectSqlScriptGenerator<T>
    {
    }
}
