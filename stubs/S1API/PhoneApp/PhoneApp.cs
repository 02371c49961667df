// Stand-in for S1API's PhoneApp: an app on the phone, which the phone builds, opens, closes, exits and destroys.
using UnityEngine;

namespace S1API.PhoneApp
{
    // The phone builds the app once under its root (a container for the app's UI, and the app's icon),
    // opens and closes it, passes back presses to Exit, and destroys it.
    public partial class PhoneApp
    {
        private bool _open;

        // The app's UI root, made by Build; hidden while the app is closed.
        public GameObject Container;

        // The icon the phone shows for the app, read by Build.
        public Sprite Icon;

        protected abstract string AppName { get; }

        protected abstract string AppTitle { get; }

        protected abstract string IconLabel { get; }

        protected abstract string IconFileName { get; }

        protected virtual Sprite IconSprite => null;

        protected abstract void OnCreatedUI(GameObject container);

        protected virtual void OnPhoneClosed() { }

        protected virtual void OnDestroyed() { }

        public bool IsOpen() => _open;

        // Stand-in flow: the phone adds the app. The container stretches over the phone root and
        // starts closed once the app has built its UI into it.
        public void Build(Transform phoneRoot)
        {
            var container = new GameObject(AppName, typeof(RectTransform));
            var rect = (RectTransform)container.transform;
            rect.SetParent(phoneRoot, false);
            rect.anchorMin = Vector2.zero; rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero; rect.offsetMax = Vector2.zero;
            Container = container;
            Icon = IconSprite;
            OnCreatedUI(container);
            container.SetActive(false);
        }

        // Stand-in flow: the player taps the app's icon.
        public void Open()
        {
            if (Container == null || _open) return;
            _open = true;
            Container.SetActive(true);
        }

        // Stand-in flow: the phone is put away while the app is open.
        public void Close()
        {
            if (!_open) return;
            _open = false;
            if (Container != null) Container.SetActive(false);
            OnPhoneClosed();
        }

        // The back action closes an open app and is used up by it.
        public virtual void Exit(ExitAction exit)
        {
            if (!_open || exit.Used) return;
            exit.Used = true;
            Close();
        }

        // Stand-in flow: the phone is torn down, with the app's UI.
        public void Destroy()
        {
            _open = false;
            OnDestroyed();
            if (Container != null) UnityEngine.Object.Destroy(Container);
            Container = null;
        }
    }
}
