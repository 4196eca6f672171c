/*
 * Static platform queries used at startup. AppStore maps the reported runtime platform to a store:
 * Android gives GooglePlay, iPhone gives iOS, and anything else gives Itch.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public static class GamePlatform
    {
        public static AppStore AppStore
        {
            get 
            {
                AppStore appStore = AppStore.Itch;
    
                switch (RuntimePlatform)
                {
                    case RuntimePlatform.Android:
                        appStore = AppStore.GooglePlay;
                        break;

                    case RuntimePlatform.IPhonePlayer:
                        appStore = AppStore.iOS;
                        break;
                }

                return appStore;
            }
        }

        public static bool DeviceIsIPhone5SOrNewer
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Reports Android whatever the device, so AppStore returns GooglePlay and Game.Load sets
        /// Mobile to true.
        /// </summary>
        public static RuntimePlatform RuntimePlatform
        {
            get
            {
                return UnityEngine.RuntimePlatform.Android;
            }
        }
    }
}
