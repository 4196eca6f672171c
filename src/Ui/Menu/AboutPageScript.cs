namespace Assets.Scripts.Ui.Menu
{
    using DG.Tweening;
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    
    /// <summary>
    /// Component that implements the game "about" page.
    /// </summary>
    public class AboutPageScript : MenuPageScript
    {
        /// <summary>
        /// The camera that is used to render the cube.
        /// </summary>
        [SerializeField]
        private Camera _cubeSceneCamera;
        
        /// <summary>
        /// The Y position of the screenshot cube when it is centered horizontally.
        /// </summary>
        [SerializeField]
        private float _cubeTargetY;
        
        /// <summary>
        /// The download button object.
        /// </summary>
        [SerializeField]
        private GameObject _downloadButton;

        /// <summary>
        /// The text that describes the page.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _pageContent;

        /// <summary>
        /// The page icon image.
        /// </summary>
        [SerializeField]
        private Image _pageIcon;

        /// <summary>
        /// Index of the currently selected page.
        /// </summary>
        private int _pageIndex;

        /// <summary>
        /// The text that shows the page name.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _pageName;

        /// <summary>
        /// The screenshot cube that is currently displayed.
        /// </summary>
        private ScreenshotCubeScript _screenshotCube;

        /// <summary>
        /// The parent of the screenshot cube.
        /// </summary>
        [SerializeField]
        private Transform _screenshotCubeParent;

        /// <summary>
        /// Prefab for the screenshot cube.
        /// </summary>
        [SerializeField]
        private GameObject _screenshotCubePrefab;

        /// <summary>
        /// The pages that are listed on the about menu.
        /// </summary>
        private List<SubPage> _pages = new List<SubPage>();

        /// <summary>
        /// Hides the about page.
        /// </summary>
        public override void Hide()
        {
            // Destroy only takes effect at the end of the frame, so the cube is deactivated first
            // to stop it rendering or animating during the hide.
            if (_screenshotCube != null)
            {
                _screenshotCube.gameObject.SetActive(false);
                Destroy(_screenshotCube.gameObject);
            }

            base.Hide();
        }

        /// <summary>
        /// Called when the download button is clicked.
        /// </summary>
        public void OnDownloadButtonClicked()
        {
            // Assumes Awake has filled the page list; the index is only ever set by the
            // wrap-around handlers and SelectPage, so it stays within 0..Count-1.
            var subPage = _pages[_pageIndex];
            if (!string.IsNullOrEmpty(subPage.ButtonUrl))
            {
                Application.OpenURL(subPage.ButtonUrl);
            }
        }

        /// <summary>
        /// Called when the next page button is clicked.
        /// </summary>
        public void OnNextPageButtonClicked()
        {
            // Wraps from the last page back to the first, so with three pages the index cycles 0,
            // 1, 2, 0.
            if (_pageIndex < _pages.Count - 1)
            {
                _pageIndex++;
            }
            else
            {
                _pageIndex = 0;
            }

            this.SelectPage(_pageIndex, true);
        }

        /// <summary>
        /// Called when the previous page button is clicked.
        /// </summary>
        public void OnPreviousPageButtonClicked()
        {
            // Wraps from the first page to the last, so with three pages going back from 0 gives
            // 2.
            if (_pageIndex > 0)
            {
                _pageIndex--;
            }
            else
            {
                _pageIndex = _pages.Count - 1;
            }

            this.SelectPage(_pageIndex, false);
        }

        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // set up the page text
            _pageContent.text = string.Empty;

            // The link component is optional; without it the credits links still render but clicks
            // are never routed to OnLinkClicked.
            var linkText = _pageContent.GetComponent<LinkTextScript>();
            if (linkText != null)
            {
                linkText.LinkClicked += this.OnLinkClicked;
            }

            _pageName.text = string.Empty;
            _downloadButton.SetActive(false);

            // Order of the Add calls below sets the page order and the starting page, since the
            // index starts at 0.
            var simplePlanes = new SubPage
                {
                    Name = "SimplePlanes",
                    Content =
                        "<b><size=125%>SimplePlanes</size></b>\n"
                        + "Build airplanes by snapping parts together and then see how they fly with realistic physics.",
                    TextureNames = new[] { "SimplePlanes-1", "SimplePlanes-2", "SimplePlanes-3", "SimplePlanes-4" },
                    ButtonUrl = GetSimplePlanesDownloadUrl(),
                    PageIcon = "Menu/About/IconSimplePlanes"
                };

            var simpleRockets = new SubPage
                {
                    Name = "SimpleRockets",
                    Content =
                        "<b><size=125%>SimpleRockets</size></b>\n"
                        + "Design your own rocket ships. Blast off into space. Explore the solar system. "
                        + "See if you have what it takes to be a rocket scientist.",
                    TextureNames = new[] { "SimpleRockets-1", "SimpleRockets-2", "SimpleRockets-3", "SimpleRockets-4" },
                    ButtonUrl = GetSimpleRocketsDownloadUrl(),
                    PageIcon = "Menu/About/IconSimpleRockets"
                };

            // No texture names and no icon, so selecting this page shows the name text, spawns no
            // cube and hides the download button.
            var credits = new SubPage
                {
                    Name = "INFO",
                    Content = GetCreditsText(),
                    ButtonUrl = null
                };

            _pages.Add(simplePlanes);
            _pages.Add(simpleRockets);
            _pages.Add(credits);
        }

        /// <summary>
        /// Called when the show animation completes.
        /// </summary>
        protected override void OnShowComplete()
        {
            base.OnShowComplete();
            this.SelectPage(_pageIndex, true);
        }

        /// <summary>
        /// Gets the credits text.
        /// </summary>
        /// <returns>
        /// The credits text.
        /// </returns>
        private static string GetCreditsText()
        {
            // %COL is a placeholder replaced after the optional achievements link is appended, so
            // that link gets the same colour.
            const string CreditsFormat = 
                "<b><size=125%>CREDITS</size></b>\n\n"
                + "<link=\"http://studio.example/person/sam-porter\"><color=%COL>Sam Porter</color></link>\nProgramming\n\n"
                + "<link=\"http://studio.example/person/jamie-lane\" ><color=%COL>Jamie Lane</color></link>\nArt / Level Design\n\n"
                + "<link=\"http://www.echoforge.example\"><color=%COL>Echo Forge</color></link>\nSound Effects and Music\n\n"
                + "<link=\"http://www.dafont.com/anita-semi-square.font\"><color=%COL>Rui Montes</color></link>\n"
                + "Anita Semi-square font\nlicensed under <link=\"https://creativecommons.org/licenses/by-sa/4.0/deed.en_US\"><color=%COL>CC BY-SA 4.0</color></link>\n\n\n"
                + "<link=\"ResetProgress\"><color=#FFA227FF>RESET PROGRESS</color></link>";
            
            var credits = CreditsFormat;

            // The achievements link is only offered when the game service is enabled, because its
            // handler calls straight into that service.
            if (Game.Instance.GameService.Enabled)
            {
                credits += "\n\n\n<link=\"Achievements\"><color=%COL>VIEW ACHIEVEMENTS</color></link>";
            }

            // set the link color
            credits = credits.Replace("%COL", "#00F5FFFF");

            return credits;
        }

        /// <summary>
        /// Gets the simple planes download URL.
        /// </summary>
        /// <returns>
        /// The simple planes download URL.
        /// </returns>
        private static string GetSimplePlanesDownloadUrl()
        {
            // Any store that is not matched falls through to the web URL at the end, so the button
            // always has a target.
            if (Game.Instance.AppStore == AppStore.GooglePlay)
            {
                return "https://play.google.com/store/apps/details?id=com.dorteria.SimplePlanes&hl=en";
            }

            if (Game.Instance.AppStore == AppStore.iOS)
            {
                return "https://itunes.apple.com/us/app/simpleplanes/id823869162?mt=8";
            }

            if (Game.Instance.AppStore == AppStore.Amazon)
            {
                return "https://www.amazon.com/Dorteria-LLC-SimplePlanes/dp/B00PV0CLWE";
            }

            return "http://www.simpleplanes.example/buy";
        }

        /// <summary>
        /// Gets the simple rockets download URL.
        /// </summary>
        /// <returns>
        /// The simple rockets download URL.
        /// </returns>
        private static string GetSimpleRocketsDownloadUrl()
        {
            if (Game.Instance.AppStore == AppStore.GooglePlay)
            {
                return "https://play.google.com/store/apps/details?id=com.dorteria.simplerockets&hl=en";
            }

            if (Game.Instance.AppStore == AppStore.iOS)
            {
                return "https://itunes.apple.com/us/app/simplerockets/id663068211?mt=8";
            }

            if (Game.Instance.AppStore == AppStore.Amazon)
            {
                return "https://www.amazon.com/Dorteria-LLC-SimpleRockets/dp/B00ELOOYZI";
            }

            return "http://studio.example/app/simplerockets/";
        }

        /// <summary>
        /// Called when a link is clicked.
        /// </summary>
        /// <param name="linkText">
        /// The link text.
        /// </param>
        /// <param name="linkUrl">
        /// The link URL.
        /// </param>
        private void OnLinkClicked(LinkTextScript linkText, string linkUrl)
        {
            // Special link IDs are handled in place; CancelLink stops LinkTextScript from then
            // passing the ID to Application.OpenURL.
            if (linkUrl == "UnlockStages")
            {
                linkText.CancelLink();
                // Reloading the active scene rebuilds every menu, so the new unlock state shows
                // without refreshing each page by hand.
                Game.Instance.UserSettings.SetStageUnlocked(2, true);
                Game.Instance.UserSettings.SetStageUnlocked(3, true);
                Game.Instance.UserSettings.SetStageUnlocked(4, true);
                Game.Instance.UserSettings.SetStageUnlocked(5, true);

                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }
            else if (linkUrl == "ResetProgress")
            {
                linkText.CancelLink();

                // Go ahead and popup a confirm dialog
                var popup = PopupDialogScript.Create(this.GetComponentInParent<Canvas>());
                popup.HeaderText = "Reset Progress";
                popup.ContentText = "Are you sure you want to reset your progress? All of your hard work will be lost!";
                // Progress is only reset once the player confirms; closing the dialog any other
                // way leaves it untouched.
                popup.OkayClicked += x =>
                    {
                        Game.Instance.UserSettings.ResetProgress();
                        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                        x.Close();
                    };
            }
            else if (linkUrl == "Achievements")
            {
                linkText.CancelLink();
                Game.Instance.GameService.ShowAchievementsUi();
            }
        }

        /// <summary>
        /// Chooses the specified page.
        /// </summary>
        /// <param name="pageIndex">
        /// Index of the page.
        /// </param>
        /// <param name="right">
        /// If set to <c>true</c> animate to the right.
        /// </param>
        private void SelectPage(int pageIndex, bool right)
        {
            _pageIndex = pageIndex;
            var subPage = _pages[pageIndex];
            _pageContent.text = subPage.Content;
            _pageName.text = subPage.Name;

            // Visible width at the cube's depth is 2·d·tan(fov/2)·aspect; for example d=10,
            // fov=60, aspect=0.5 gives about 11.5·0.5 ≈ 5.8. Moving the cube by this much puts it
            // off screen.
            var camDistance = Mathf.Abs(_cubeSceneCamera.transform.localPosition.z);
            var camHeight = 2.0f * camDistance * Mathf.Tan(_cubeSceneCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            var camWidth = camHeight * _cubeSceneCamera.aspect;
            var animationX = camWidth;
            if (!right)
            {
                animationX = -animationX;
            }

            // The outgoing cube is held in a local variable because the field is overwritten below
            // before the tween's callback destroys it.
            if (_screenshotCube != null)
            {
                var oldCube = _screenshotCube;
                // SetUpdate(true) runs the tween on unscaled time, so it still plays if the game
                // is paused with timeScale 0.
                oldCube.transform.DOLocalMove(new Vector3(-animationX, _cubeTargetY, 0), 0.5f)
                    .SetEase(Ease.OutCubic)
                    .SetUpdate(true)
                    .OnComplete(() => Destroy(oldCube.gameObject));
            }

            // Pages without textures spawn no new cube, yet the old one still slides out, so the
            // field ends up pointing at an object that is being destroyed.
            if (subPage.TextureNames != null)
            {
                var screenshotCube = Instantiate(_screenshotCubePrefab);
                screenshotCube.transform.SetParent(_screenshotCubeParent, false);
                screenshotCube.transform.localPosition = new Vector3();
                screenshotCube.transform.localScale = new Vector3(5, 5, 5);
                screenshotCube.transform.localRotation = Quaternion.identity;

                var script = screenshotCube.GetComponent<ScreenshotCubeScript>();
                script.Camera = _cubeSceneCamera;
                script.LoadTextures(subPage.TextureNames);
                // Starts one screen-width to the side and slides to the centre while the previous
                // cube leaves on the opposite side.
                screenshotCube.transform.localPosition = new Vector3(animationX, _cubeTargetY, 0);
                screenshotCube.transform.DOLocalMove(new Vector3(0, _cubeTargetY, 0), 0.5f).SetEase(Ease.OutCubic).SetUpdate(true);

                _screenshotCube = script;
            }

            // A page with an icon shows the icon in place of its name text; otherwise the name
            // text is shown.
            if (!string.IsNullOrEmpty(subPage.PageIcon))
            {
                _pageIcon.gameObject.SetActive(true);
                _pageName.gameObject.SetActive(false);
                _pageIcon.sprite = Resources.Load<Sprite>(subPage.PageIcon);
            }
            else
            {
                _pageIcon.gameObject.SetActive(false);
                _pageName.gameObject.SetActive(true);
            }

            _downloadButton.SetActive(!string.IsNullOrEmpty(subPage.ButtonUrl));
        }

        /// <summary>
        /// A subpage of the about menu.
        /// </summary>
        public class SubPage
        {
            public string ButtonUrl
            {
                get;
                set;
            }

            public string Content
            {
                get;
                set;
            }

            public string Name
            {
                get;
                set;
            }

            public string PageIcon
            {
                get;
                set;
            }

            public bool ScreenshotCube
            {
                get;
                set;
            }

            public string[] TextureNames
            {
                get;
                set;
            }
        }
    }
}
