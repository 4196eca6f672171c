namespace Assets.Scripts
{
    /// <summary>
    /// The store the game was installed from; it picks the download links on the about page.
    /// </summary>
    public enum AppStore
    {
        Itch,
        GooglePlay,
        iOS,
        Amazon
    }
}
