/*
 * Names the two autocomplete search approaches, ArraySort and Linq.
 */
namespace UnityEngine.UI.Extensions
{
    public enum AutoCompleteSearchType { ArraySort, Linq }
}
