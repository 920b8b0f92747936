namespace Player
{
    public enum LangName
    {
        English
    }

    /// <summary>
    /// The texts shown to the user. Setting Name fills them in that language.
    /// </summary>
    public static class Lang
    {
        private static LangName name;
        /// <summary>
        /// The tray menu captions, in the order Program_Click dispatches them: update, contact,
        /// donate, exit.
        /// </summary>
        public static string[] Menu;
        /// <summary>
        /// [0] stands for a missing title, [1] for a missing artist.
        /// </summary>
        public static string[] Other;
        public static LangName Name
        {
            get { return name; }
            set
            {
                name = value;
                switch (value)
                {
                    case LangName.English:
                        Menu = new string[] { "Check for update", "Contact", "Donate", "Exit" };
                        Other = new string[] { "Unknown title", "Unknown artist" };
                        break;
                }
            }
        }
    }
}
