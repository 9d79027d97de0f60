/*
 * A base view model that gets the navigation, alert, push and cloud services from
 * DependencyService when it is built, and raises PropertyChanged for its bound properties. It also
 * has private loaders that fill the shared App.TechNames and App.ProductNames lists from the cloud
 * service. Subclasses inherit the services and use SetProperty so that an assignment only notifies
 * when the value really changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.ComponentModel;
using MelnoTor.Services;
using Microsoft.Maui.Controls;
using MelnoTor.Helpers;
using MelnoTor.Models;

namespace MelnoTor
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        #region App Page references

        public INavigationService navigationService;
        public IAlertService alertService;
        public IPushOverService pushOverService;
        public IPrinozoCloudService cloudService;

        #endregion

        public BaseViewModel()
        {
            #region Instantiate dependency services

            navigationService = DependencyService.Get<INavigationService>();
            pushOverService = DependencyService.Get<IPushOverService>();
            alertService = DependencyService.Get<IAlertService>();
            cloudService = DependencyService.Get<IPrinozoCloudService>();

            #endregion
        }
        
        #region UI Bindings
        
        private bool isBusy = false;
        private string title = string.Empty;

        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }
        #endregion
        
        /// <summary>
        /// Being async void, no caller can await this or catch its exceptions. Categories load only
        /// after the providers call has finished.
        /// </summary>
        private async void InitiateDataLists()
        {
            await GetProvidersAsync();
            await GetCategoriesAsync();
        }

        private async Task GetProvidersAsync()
        {
            // The pattern match skips the whole block when the result is not a List<ProviderDto>,
            // and that includes null, so nothing is added.
            if (await cloudService.GetProvidersAsync() is List<ProviderDto> providers)
            {
                // Map the providers and Product in a list
                foreach(ProviderDto prov in providers)
                {
                    if(!string.IsNullOrEmpty(prov.Name))
                    {
                        // Each entry joins the name and the id with a pipe: Name "Lead" and Id 7
                        // give "Lead|7". Providers with a null or empty name are left out.
                        App.TechNames.Add($"{prov.Name}|{prov.Id}");
                    }
                }
            }
        }
        
        private async Task GetCategoriesAsync()
        {
            if (await cloudService.GetCategoriesAsync() is List<CategoryDto> Categories)
            {
                // Map the categories and Product in a list
                App.ProductNames.Add("--  NO SERVICE  --");
                // These two fixed entries go in before any category, so they head the list.
                App.ProductNames.Add("--  ALLDAY OFF  --");
                
                foreach(CategoryDto cat in Categories.OrderBy(x=>x.DisplayOrder))
                {
                    // A category header is the upper-cased name in stars: "Nails" becomes "***
                    // NAILS  ***". Its products follow it in DisplayOrder.
                    App.ProductNames.Add("***  " + cat.Name.ToUpper() + "  ***");
                    // A null ListProducts or Products collection is treated as empty, so that
                    // level adds nothing.
                    foreach(ListProductDto lp in cat.ListProducts?.OrderBy(x=>x.DisplayOrder) ?? Enumerable.Empty<ListProductDto>())
                    {
                        foreach(ProductDto p in lp.Products?.OrderBy(x=>x.DisplayOrder) ?? Enumerable.Empty<ProductDto>())
                        {
                            App.ProductNames.Add(".  " + p.Name + " ");
                        }
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The base version does nothing; subclasses override it to load their data from the
        /// parameter.
        /// </summary>
        public virtual Task InitializeAsync(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns false and raises nothing when the new value equals the stored one. Otherwise it
        /// stores the value, then runs onChanged, then notifies, so handlers see the new value.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName] string propertyName = "",
            Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the delegate to a local keeps it from becoming null between the check and
            // the call if the last handler unsubscribes.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
