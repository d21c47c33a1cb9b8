// Stands in for Prism (Prism.Forms / Prism.Core view model location): a plain stand-in written
// from the callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    /// <summary>
    /// Attached property that gives a view its view model when set to true.
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null,
                propertyChanged: OnAutowireViewModelChanged);

        public static bool? GetAutowireViewModel(BindableObject bindable)
        {
            return (bool?)bindable.GetValue(AutowireViewModelProperty);
        }

        public static void SetAutowireViewModel(BindableObject bindable, bool? value)
        {
            bindable.SetValue(AutowireViewModelProperty, value);
        }

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var autowire = (bool?)newValue;
            if (autowire == true)
            {
                ViewModelLocationProvider.AutoWireViewModelChanged(bindable, (view, viewModel) => ((BindableObject)view).BindingContext = viewModel);
            }
        }
    }

    /// <summary>
    /// Finds the view model of a view: the one registered for the view, else by convention
    /// (Name.Views.XView -> Name.ViewModels.XViewModel, in the view's assembly), and creates it
    /// with the factory the application sets.
    /// </summary>
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<string, Type> _typeFactories = new Dictionary<string, Type>();
        private static Func<object, Type, object> _defaultViewModelFactory = (view, type) => Activator.CreateInstance(type);

        public static void SetDefaultViewModelFactory(Func<object, Type, object> viewModelFactory)
        {
            _defaultViewModelFactory = viewModelFactory;
        }

        public static void Register(string viewTypeName, Type viewModelType)
        {
            lock (_typeFactories)
            {
                _typeFactories[viewTypeName] = viewModelType;
            }
        }

        public static Type GetViewModelType(Type viewType)
        {
            lock (_typeFactories)
            {
                if (_typeFactories.TryGetValue(viewType.ToString(), out var registered))
                {
                    return registered;
                }
            }
            var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            var suffix = viewName.EndsWith("View") ? "Model" : "ViewModel";
            var viewModelName = string.Format(CultureInfo.InvariantCulture, "{0}{1}", viewName, suffix);
            return viewType.GetTypeInfo().Assembly.GetType(viewModelName);
        }

        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            var viewModelType = GetViewModelType(view.GetType());
            if (viewModelType == null)
            {
                return;
            }
            setDataContextCallback(view, _defaultViewModelFactory(view, viewModelType));
        }
    }
}
