namespace AlnoNor.Resources
{
    internal static class Resources
    {
        public static string VideoTutorial => "Video tutorial: press OK to open it in your browser.";
        public static string YoutubeInstanceLink => "https://www.youtube.com/results?search_query=BriroNo+block+editor";
        public static string OtherDocumentStart => "The block editor is open in another document (";
        public static string OtherDocumentEnd => "). The command runs in the current document.";
        public static string Shortcuts => "Shortcuts:\n";
        public static string LineBreak => "\n";
    }
}
