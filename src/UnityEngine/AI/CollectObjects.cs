/*
 * Enumerates three object collection modes, valued 0 to 2, in the UnityEngine.AI namespace.
 */
namespace UnityEngine.AI
{
    public enum CollectObjects
    {
        All = 0,
        Volume = 1,
        Children = 2
    }
}
