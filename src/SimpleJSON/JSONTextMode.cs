/*
 * SimpleJSON output style: compact single-line text, or indented.
 */
namespace SimpleJSON
{
    public enum JSONTextMode
    {
        Compact = 0,
        Indent = 1
    }
}
