/*
 * Holds the UI form name as a constant string equal to its field name.
 */
namespace TelroDor
{
    public static class UIFormName
    {
        public const string OpenGamePanel = "OpenGamePanel";
    }
}
