/*
 * Drives the account section of the iOS general settings page. Each navigation picks the join-code
 * or registered-user layout, rebuilds the product list from the user's product settings and sets
 * which data-collection and notification sections are visible. Each section binds to the user
 * data, the page, or the upload or notification service. A numeric join code links the device,
 * then either navigates on or shows a provisioning error. Toggling a pfProAg checkbox either saves
 * the user data and rechecks registration, or reloads the stored data when no pfProAg item stays
 * visible.
 */
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Core.DataModels;
using TormeVan.Cloud;
using TormeVan.Farm;

namespace TormeVan.Maui.Features.GeneralSettings.Pages
{
    public partial class GeneralSettingsPageIos : BasePage
    {
        /// <summary>
        /// Runs on every navigation to the page, so the product list is cleared and rebuilt each
        /// time rather than appended to.
        /// </summary>
        protected override void OnNavigatedTo(NavigatedToEventArgs args)
        {
            base.OnNavigatedTo(args);

            // A null or empty user name counts as not yet registered, so only the join-code entry
            // is shown.
            if (string.IsNullOrEmpty(userData.UserName))
            {
                enterJoinCodeLayout.IsVisible = true;
                registeredUserLayout.IsVisible = false;
            }
            else
            {
                enterJoinCodeLayout.IsVisible = false;
                registeredUserLayout.IsVisible = true;
            }

            // Products
            VisitAccountItemSource.Clear();
            foreach (ProductSetting setting in userData.ProductSettings)
            {
                // The description comes from the service defaults when that product has one;
                // otherwise the setting keeps its own description.
                if (UserDataService.DefaultSettings.ContainsKey(setting.Product))
                {
                    setting.Description = UserDataService.DefaultSettings[setting.Product].Description;
                }

                switch(setting.Product)
                {
                    case Products.pfProAg:
                        // pfProAg goes third, or last while fewer than two entries are listed.
                        VisitAccountItemSource.Insert(Math.Min(2, VisitAccountItemSource.Count), new ProductSettingItem(setting));
                        break;
                    default:
                        VisitAccountItemSource.Add(new ProductSettingItem(setting));
                        break;
                }
            }

            // Data Collection
            uploadFrequencySelectionPicker.SelectedIndex = (int)userData.DataUploadFrequency;

            // The picker above uses the enum's integer value as its index, so its items must
            // follow DataUploadFrequency's order. The interval entry is shown only for custom
            // intervals.
            if (userData.DataUploadFrequency == DataUploadFrequency.CustomIntervals)
                uploadIntervalLayout.IsVisible = true;
            else
                uploadIntervalLayout.IsVisible = false;

            // Notifications
            serviceNotificationLayout.IsVisible = userData.CustomerType == CustomerType.Commercial;
            notificationOptionsLayout.IsVisible = userData.CustomerType == CustomerType.Commercial;

            // When DefaultPfProSettings is null, the lifted comparison with null is false and the
            // forage layout is hidden. Otherwise it shows for categories whose value is at most
            // ForageOnly's.
            forageNotificationLayout.IsVisible = ((int?)userData.DefaultPfProSettings?.VisitCategory <= (int)VisitViewOption.ForageOnly);
            updateNotificationLayout.IsVisible = userData.UsersProducts.Any(p => p == Products.pfProAg);

            // The repair-app prompt shows only while no repair URL is stored.
            if (string.IsNullOrEmpty(userData.RepairUrl))
                getRepairAppLayout.IsVisible = true;
            else
                getRepairAppLayout.IsVisible = false;
        }

        /// <summary>
        /// Each section gets its own binding context, replacing the one inherited from the page.
        /// The product list binds to the page itself so it can reach VisitAccountItemSource.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            enterJoinCodeLayout.BindingContext = userData;
            registeredUserLayout.BindingContext = userData;
            visitAccountLayout.BindingContext = userData;
            productsListView.BindingContext = this;
            dataCollectionLayout.BindingContext = dataUploadSettingsService;
            notificationLayout.BindingContext = localNotificationService;
            getRepairAppLayout.BindingContext = userData;
        }

        private async void SaveJoinCodeButton_Clicked(object sender, EventArgs e)
        {
            joinCodeErrorLabel.IsVisible = false;
            joinCodeErrorLabel.Text = "";

            // Blank input, or text that does not parse as an integer such as "12a", leaves the
            // page unchanged and shows no error.
            if (!string.IsNullOrWhiteSpace(joinCodeEntry.Text))
            {
                int? joinCode = int.TryParse(joinCodeEntry.Text, out var code) ? code : null;

                if (joinCode != null)
                {
                    // The field is cleared before linking, so the check below sees only a failure
                    // recorded during this LinkDevice call.
                    deviceLinkingException = null;

                    await UserDataService.LinkDevice(joinCode.Value, "sgnSetupPage");

                    // Only a ProvisioningException message is shown; any other recorded exception
                    // leaves the form as it is.
                    if (deviceLinkingException == null)
                    {
                        Router.GoTo(nameof(AgSistPage));
                    }
                    else if (deviceLinkingException is ProvisioningException)
                    {
                        joinCodeErrorLabel.Text = deviceLinkingException.Message;
                        joinCodeErrorLabel.IsVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// This method is called after a collection of checkboxes are updated by the users.
        /// It takes the list of products and the name of the field as parameters and updates the user's data collection as long
        /// as at least one checkbox is enabled.
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        private async Task UpdateUserDataCollection(IEnumerable<ProductSetting?> settings, string fieldName)
        {
            // A null sequence skips both saving and reloading.
            if (settings != null)
            {
                foreach (ProductSetting? setting in settings)
                {
                    if (setting != null)
                    {
                        // The property is looked up on each setting's runtime type. A missing
                        // property, or one that is neither bool nor bool?, counts as unchecked.
                        var property = setting.GetType().GetProperty(fieldName);
                        if (property != null)
                        {
                            bool value = false;
                            switch (property.PropertyType)
                            {
                                case Type t when t == typeof(bool):
                                    value = (bool)property.GetValue(setting);
                                    break;
                                case Type t when t == typeof(bool?):
                                    // A null bool? counts as unchecked.
                                    value = ((bool?)property.GetValue(setting)).GetValueOrDefault();
                                    break;
                            }

                            if (value)
                            {
                                // At least one item has been checked, so save the data.
                                try
                                {
                                    await UserDataService.SaveChanges();
                                }
                                catch (Exception ex)
                                {
                                    // The change was not saved: the user is told, and the
                                    // registration check below still runs.
                                    await DisplayAlert("Save failed", ex.Message, "OK");
                                }
                                // The method returns after the first checked item, so later items
                                // are not inspected.
                                await IsSgnRegisteredAsync(Products.pfProAg);
                                return;
                            }
                        }
                    }
                }

                // All check boxes are false, so reload previous user data
                await UserDataService.ReloadUserDataAsync();
            }
        }

        private async void DeviceVisitCategorySwitchCell_Tapped(object sender, EventArgs e)
        {
            if (sender is CheckBox checkBox && checkBox.BindingContext is ProductSettingItem item)
            {
                item.Visible = checkBox.IsChecked;
                // Only pfProAg items whose Visible is already true are passed in, so any item that
                // reaches the check passes it. Unchecking the last visible pfProAg item gives an
                // empty sequence and reloads the stored data; if one still remains, the data is
                // saved.
                await UpdateUserDataCollection(VisitAccountItemSource.Where(setting => setting != null && setting.Product == Products.pfProAg && setting.Visible == true), nameof(item.Visible));
            }
        }

        private void EditItemButton_Clicked(object? sender, EventArgs e)
        {
            // Every item enters edit mode when the edit button raised the click; any other sender
            // takes every item out of it.
            for (int i = 0; i < VisitAccountItemSource.Count; i++)
            {
                if (VisitAccountItemSource[i] != null)
                {
                    VisitAccountItemSource[i].IsInEditMode = (sender == editButton);
                }
            }
        }

        private void UpdateData_Tapped(object sender, EventArgs e)
        {
        }
    }
}
