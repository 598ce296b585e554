/*
 * Declares two methods that return scripts as strings: a create script, and an insert script built
 * from an object.
 */
using AzureStorageManager.ViewModels;

namespace AzureStorageManager.Utilities
{
    internal interface ISqlScriptGenerator
    {
        string GetCreateScript();
        string GetInsertScript(object obj);
    }
}
