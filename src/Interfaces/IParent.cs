/*
 * Gives an object a settable link to its parent of type TParent.
 */
namespace AzureStorageManager.Interfaces
{
    interface IParent<TParent>
    {
        TParent Parent { get; set;  }

    }
}
