// Stands in for Prism (Prism.Forms behaviors): a plain stand-in written from the callers.
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Prism.Common;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    /// <summary>
    /// A behavior that knows the element it is attached to and shares its binding context.
    /// </summary>
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            if (bindable.BindingContext != null)
            {
                BindingContext = bindable.BindingContext;
            }
            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = AssociatedObject.BindingContext;
        }
    }

    /// <summary>
    /// Runs Command when the element raises the event named EventName. The command gets
    /// CommandParameter, else the event arguments (through EventArgsConverter when one is set).
    /// </summary>
    public class EventToCommandBehavior : BehaviorBase<BindableObject>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null, propertyChanged: OnEventNameChanged);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsConverterProperty =
            BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        /// <summary>
        /// The library's behavior also has EventArgsParameterPath, which takes a property path from
        /// the event arguments as the parameter; this stub has no such property.
        /// </summary>
        public static readonly BindableProperty EventArgsConverterParameterProperty =
            BindableProperty.Create(nameof(EventArgsConverterParameter), typeof(object), typeof(EventToCommandBehavior));

        private EventInfo _eventInfo;
        private Delegate _handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public IValueConverter EventArgsConverter
        {
            get => (IValueConverter)GetValue(EventArgsConverterProperty);
            set => SetValue(EventArgsConverterProperty, value);
        }

        public object EventArgsConverterParameter
        {
            get => GetValue(EventArgsConverterParameterProperty);
            set => SetValue(EventArgsConverterParameterProperty, value);
        }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            AddEventHandler(EventName);
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            RemoveEventHandler();
            base.OnDetachingFrom(bindable);
        }

        private static void OnEventNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (EventToCommandBehavior)bindable;
            if (behavior.AssociatedObject == null)
            {
                return;
            }
            behavior.RemoveEventHandler();
            behavior.AddEventHandler((string)newValue);
        }

        private void AddEventHandler(string eventName)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                return;
            }
            _eventInfo = AssociatedObject.GetType().GetRuntimeEvent(eventName)
                ?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: no event '{eventName}' on {AssociatedObject.GetType().Name}.");
            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEventRaised));
            _handler = method.CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(AssociatedObject, _handler);
        }

        private void RemoveEventHandler()
        {
            if (_eventInfo != null && _handler != null)
            {
                _eventInfo.RemoveEventHandler(AssociatedObject, _handler);
            }
            _eventInfo = null;
            _handler = null;
        }

        /// <summary>
        /// This is private and not virtual here, unlike the library's protected virtual
        /// OnEventRaised, so a subclass cannot change how the parameter is chosen.
        /// </summary>
        private void OnEventRaised(object sender, EventArgs eventArgs)
        {
            var command = Command;
            if (command == null)
            {
                return;
            }
            var parameter = CommandParameter;
            if (parameter == null && eventArgs != null && eventArgs != EventArgs.Empty)
            {
                // When the converter returns null, the command gets null here; the library falls
                // back to passing the event arguments themselves in that case.
                parameter = EventArgsConverter == null
                    ? eventArgs
                    : EventArgsConverter.Convert(eventArgs, typeof(object), EventArgsConverterParameter, CultureInfo.CurrentUICulture);
            }
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }

    /// <summary>
    /// Tells the tabs of a tabbed page (page and view model, IActiveAware) which one is selected:
    /// when the user changes tab, and as the tabbed page appears and disappears.
    /// </summary>
    public class TabbedPageActiveAwareBehavior : BehaviorBase<TabbedPage>
    {
        private Page _lastSelectedPage;

        protected override void OnAttachedTo(TabbedPage bindable)
        {
            base.OnAttachedTo(bindable);
            _lastSelectedPage = bindable.CurrentPage;
            bindable.CurrentPageChanged += OnCurrentPageChanged;
            bindable.Appearing += OnRootPageAppearing;
            bindable.Disappearing += OnRootPageDisappearing;
        }

        protected override void OnDetachingFrom(TabbedPage bindable)
        {
            bindable.CurrentPageChanged -= OnCurrentPageChanged;
            bindable.Appearing -= OnRootPageAppearing;
            bindable.Disappearing -= OnRootPageDisappearing;
            base.OnDetachingFrom(bindable);
        }

        private void OnCurrentPageChanged(object sender, EventArgs e)
        {
            if (PageNavigationService.IsNavigating)
            {
                // A navigation service sets the active tabs once it is done.
                _lastSelectedPage = AssociatedObject.CurrentPage;
                return;
            }
            if (_lastSelectedPage != null && _lastSelectedPage != AssociatedObject.CurrentPage)
            {
                PageUtilities.SetIsActive(_lastSelectedPage, false);
            }
            _lastSelectedPage = AssociatedObject.CurrentPage;
            if (_lastSelectedPage != null)
            {
                PageUtilities.SetIsActive(_lastSelectedPage, true);
            }
        }

        private void OnRootPageAppearing(object sender, EventArgs e)
        {
            _lastSelectedPage = AssociatedObject.CurrentPage;
            if (_lastSelectedPage != null)
            {
                PageUtilities.SetIsActive(_lastSelectedPage, true);
            }
        }

        private void OnRootPageDisappearing(object sender, EventArgs e)
        {
            if (_lastSelectedPage != null)
            {
                PageUtilities.SetIsActive(_lastSelectedPage, false);
            }
        }
    }

    /// <summary>
    /// When the device's Back pops a page off a navigation page, the popped page is navigated
    /// from and destroyed, and the page now shown is navigated to.
    /// </summary>
    public class NavigationPageSystemGoBackBehavior : BehaviorBase<NavigationPage>
    {
        protected override void OnAttachedTo(NavigationPage bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.Popped += OnPopped;
        }

        protected override void OnDetachingFrom(NavigationPage bindable)
        {
            bindable.Popped -= OnPopped;
            base.OnDetachingFrom(bindable);
        }

        private void OnPopped(object sender, NavigationEventArgs e)
        {
            if (PageNavigationService.IsNavigating)
            {
                return;
            }
            PageNavigationService.HandleSystemGoBack(e.Page, AssociatedObject);
        }
    }
}
