namespace TelroDor
{
    public static class Constant
    {
        /// <summary>
        /// Group names must match the groups configured on the UI component.
        /// </summary>
        public static class UIGroupNames
        {
            public const string DefaultGroup = "Default";
            public const string LowGroup = "Low";
            public const string TipGroup = "Tip";
            public const string TopGroup = "Top";
        }
    }
}
