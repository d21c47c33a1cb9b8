// Stands in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: LoadApplication makes the app current
// and shows it; the activity lifecycle is passed on to the app as XF does (create then start: OnStart; pause
// then stop: OnSleep; restart then start: OnResume), pages disappear on pause and reappear on resume, and Back
// goes to the page on top before it may finish the activity.
using System;
using Android.OS;
using AppCompatSpecific = Xamarin.Forms.PlatformConfiguration.AndroidSpecific.AppCompat.Application;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private enum LifecycleState
        {
            Uninitialized,
            OnCreate,
            OnStart,
            OnResume,
            OnPause,
            OnStop,
            OnRestart,
            OnDestroy
        }

        private Application _application;
        private LifecycleState _currentState = LifecycleState.Uninitialized;
        private LifecycleState _previousState = LifecycleState.Uninitialized;

        protected void LoadApplication(Application application)
        {
            // The app is only made current and handed to Platform here; unlike Xamarin.Forms, no
            // native content view is created or set on the activity.
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            Platform.Attach(this, application);
            OnStateChanged();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetState(LifecycleState.OnCreate);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SetState(LifecycleState.OnStart);
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_application != null && AppCompatSpecific.GetSendAppearingEventOnResume(_application))
            {
                Platform.SetPaused(false);
            }
            SetState(LifecycleState.OnResume);
        }

        protected override void OnPause()
        {
            if (_application != null && AppCompatSpecific.GetSendDisappearingEventOnPause(_application))
            {
                Platform.SetPaused(true);
            }
            base.OnPause();
            SetState(LifecycleState.OnPause);
        }

        protected override void OnStop()
        {
            base.OnStop();
            SetState(LifecycleState.OnStop);
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            SetState(LifecycleState.OnRestart);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SetState(LifecycleState.OnDestroy);
        }

        public override void OnBackPressed()
        {
            var root = Platform.RootPage;
            if (root != null && root.SendBackButtonPressed())
            {
                return;
            }
            base.OnBackPressed();
        }

        private void SetState(LifecycleState state)
        {
            _previousState = _currentState;
            _currentState = state;
            OnStateChanged();
        }

        private void OnStateChanged()
        {
            if (_application == null)
            {
                return;
            }
            if (_previousState == LifecycleState.OnCreate && _currentState == LifecycleState.OnStart)
            {
                _application.SendStart();
            }
            else if (_previousState == LifecycleState.OnRestart && _currentState == LifecycleState.OnStart)
            {
                _application.SendResume();
            }
            else if (_previousState == LifecycleState.OnPause && _currentState == LifecycleState.OnStop)
            {
                _application.SendSleep();
            }
        }
    }
}
