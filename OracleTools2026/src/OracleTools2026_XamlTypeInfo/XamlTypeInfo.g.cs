#pragma warning disable 1591

namespace OracleTools2026.OracleTools2026_XamlTypeInfo
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal partial class XamlTypeInfoProvider
    {
        private global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> _otherProviders;

        public global::Microsoft.UI.Xaml.Markup.IXamlType GetXamlTypeByType(global::System.Type type)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType;

            lock (_xamlTypeCacheByType)
            {
                if (_xamlTypeCacheByType.TryGetValue(type, out xamlType))
                {
                    return xamlType;
                }

                int typeIndex = LookupTypeIndexByType(type);
                if (typeIndex != -1) {
                    xamlType = CreateXamlType(typeIndex);
                }

                global::OracleTools2026.OracleTools2026_XamlTypeInfo.XamlUserType userType = xamlType as global::OracleTools2026.OracleTools2026_XamlTypeInfo.XamlUserType;
                if (xamlType == null || (userType != null && userType.IsReturnTypeStub && !userType.IsLocalType))
                {
                    global::Microsoft.UI.Xaml.Markup.IXamlType metadataProviderType = CheckOtherMetadataProvidersForType(type);
                    if (metadataProviderType != null)
                    {
                        if (metadataProviderType.IsConstructible || xamlType == null)
                        {
                            xamlType = metadataProviderType;
                        }
                    }
                }

                if (xamlType != null)
                {
                    _xamlTypeCacheByName.Add(xamlType.FullName, xamlType);
                    _xamlTypeCacheByType.Add(xamlType.UnderlyingType, xamlType);
                }
            }

            return xamlType;
        }

        public global::Microsoft.UI.Xaml.Markup.IXamlType GetXamlTypeByName(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
                return null;

            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType;

            lock (_xamlTypeCacheByType)
            {
                if (_xamlTypeCacheByName.TryGetValue(typeName, out xamlType))
                {
                    return xamlType;
                }

                int typeIndex = LookupTypeIndexByName(typeName);
                if (typeIndex != -1)
                {
                    xamlType = CreateXamlType(typeIndex);
                }

                global::OracleTools2026.OracleTools2026_XamlTypeInfo.XamlUserType userType = xamlType as global::OracleTools2026.OracleTools2026_XamlTypeInfo.XamlUserType;
                if (xamlType == null || (userType != null && userType.IsReturnTypeStub && !userType.IsLocalType))
                {
                    global::Microsoft.UI.Xaml.Markup.IXamlType metadataProviderType = CheckOtherMetadataProvidersForName(typeName);
                    if (metadataProviderType != null)
                    {
                        if (metadataProviderType.IsConstructible || xamlType == null)
                        {
                            xamlType = metadataProviderType;
                        }
                    }
                }

                if (xamlType != null)
                {
                    _xamlTypeCacheByName.Add(xamlType.FullName, xamlType);
                    _xamlTypeCacheByType.Add(xamlType.UnderlyingType, xamlType);
                }
            }

            return xamlType;
        }

        public global::Microsoft.UI.Xaml.Markup.IXamlMember GetMemberByLongName(string longMemberName)
        {
            if (string.IsNullOrEmpty(longMemberName))
                return null;

            global::Microsoft.UI.Xaml.Markup.IXamlMember xamlMember;

            lock (_xamlMembers)
            {
                if (_xamlMembers.TryGetValue(longMemberName, out xamlMember))
                {
                    return xamlMember;
                }

                xamlMember = CreateXamlMember(longMemberName);
                if (xamlMember != null)
                {
                    _xamlMembers.Add(longMemberName, xamlMember);
                }
            }

            return xamlMember;
        }

        string[] _typeNameTable = null;
        global::System.Type[] _typeTable = null;

        private void InitTypeTables()
        {
            _typeNameTable = new string[154];
            _typeNameTable[0] = "Microsoft.UI.Xaml.Controls.XamlControlsResources";
            _typeNameTable[1] = "Microsoft.UI.Xaml.ResourceDictionary";
            _typeNameTable[2] = "Object";
            _typeNameTable[3] = "Boolean";
            _typeNameTable[4] = "Microsoft.UI.Xaml.Controls.ProgressBar";
            _typeNameTable[5] = "Microsoft.UI.Xaml.Controls.Primitives.RangeBase";
            _typeNameTable[6] = "Microsoft.UI.Xaml.Controls.ProgressBarTemplateSettings";
            _typeNameTable[7] = "Microsoft.UI.Xaml.DependencyObject";
            _typeNameTable[8] = "OracleTools2026.Controls.ToolStatusBar";
            _typeNameTable[9] = "Microsoft.UI.Xaml.Controls.UserControl";
            _typeNameTable[10] = "OracleTools2026.ViewModels.ToolViewModelBase";
            _typeNameTable[11] = "CommunityToolkit.Mvvm.ComponentModel.ObservableObject";
            _typeNameTable[12] = "String";
            _typeNameTable[13] = "WinUI.TableView.TableViewCell";
            _typeNameTable[14] = "Microsoft.UI.Xaml.Controls.ContentControl";
            _typeNameTable[15] = "WinUI.TableView.TableViewCellSlot";
            _typeNameTable[16] = "System.ValueType";
            _typeNameTable[17] = "WinUI.TableView.TableViewColumn";
            _typeNameTable[18] = "WinUI.TableView.TableViewRow";
            _typeNameTable[19] = "Microsoft.UI.Xaml.Controls.ListViewItem";
            _typeNameTable[20] = "WinUI.TableView.TableView";
            _typeNameTable[21] = "Microsoft.UI.Xaml.Controls.ListView";
            _typeNameTable[22] = "Microsoft.UI.Xaml.Controls.ItemsControl";
            _typeNameTable[23] = "Microsoft.UI.Xaml.Controls.ListViewSelectionMode";
            _typeNameTable[24] = "WinUI.TableView.TableViewSelectionUnit";
            _typeNameTable[25] = "System.Enum";
            _typeNameTable[26] = "WinUI.TableView.TableViewCornerButtonMode";
            _typeNameTable[27] = "WinUI.TableView.TableViewGridLinesVisibility";
            _typeNameTable[28] = "Double";
            _typeNameTable[29] = "Microsoft.UI.Xaml.Data.ICollectionView";
            _typeNameTable[30] = "System.Collections.Generic.IList`1<WinUI.TableView.SortDescription>";
            _typeNameTable[31] = "WinUI.TableView.SortDescription";
            _typeNameTable[32] = "WinUI.TableView.SortDirection";
            _typeNameTable[33] = "System.Collections.IComparer";
            _typeNameTable[34] = "System.Func`2<Object, Object>";
            _typeNameTable[35] = "System.MulticastDelegate";
            _typeNameTable[36] = "System.Delegate";
            _typeNameTable[37] = "System.Collections.Generic.IList`1<WinUI.TableView.FilterDescription>";
            _typeNameTable[38] = "WinUI.TableView.FilterDescription";
            _typeNameTable[39] = "System.Predicate`1<Object>";
            _typeNameTable[40] = "System.Nullable`1<WinUI.TableView.TableViewCellSlot>";
            _typeNameTable[41] = "System.Collections.Generic.IList`1<WinUI.TableView.TableViewConditionalCellStyle>";
            _typeNameTable[42] = "WinUI.TableView.TableViewConditionalCellStyle";
            _typeNameTable[43] = "Microsoft.UI.Xaml.Style";
            _typeNameTable[44] = "System.Predicate`1<WinUI.TableView.TableViewConditionalCellStyleContext>";
            _typeNameTable[45] = "WinUI.TableView.IColumnFilterHandler";
            _typeNameTable[46] = "WinUI.TableView.ITableViewColumnsCollection";
            _typeNameTable[47] = "Microsoft.UI.Xaml.GridLength";
            _typeNameTable[48] = "System.Nullable`1<Double>";
            _typeNameTable[49] = "System.Nullable`1<WinUI.TableView.TableViewColumnAutoWidthMode>";
            _typeNameTable[50] = "WinUI.TableView.TableViewColumnAutoWidthMode";
            _typeNameTable[51] = "WinUI.TableView.TableViewColumnHeader";
            _typeNameTable[52] = "Microsoft.UI.Xaml.Visibility";
            _typeNameTable[53] = "System.Nullable`1<Int32>";
            _typeNameTable[54] = "Int32";
            _typeNameTable[55] = "System.Nullable`1<WinUI.TableView.SortDirection>";
            _typeNameTable[56] = "Microsoft.UI.Xaml.Data.Binding";
            _typeNameTable[57] = "System.Collections.Generic.IList`1<WinUI.TableView.GroupDescription>";
            _typeNameTable[58] = "WinUI.TableView.GroupDescription";
            _typeNameTable[59] = "WinUI.TableView.GroupSortMode";
            _typeNameTable[60] = "Microsoft.UI.Xaml.Controls.GroupStyle";
            _typeNameTable[61] = "WinUI.TableView.TableViewGroupState";
            _typeNameTable[62] = "Microsoft.UI.Xaml.Media.Brush";
            _typeNameTable[63] = "Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase";
            _typeNameTable[64] = "WinUI.TableView.TableViewHeadersVisibility";
            _typeNameTable[65] = "Microsoft.UI.Xaml.DataTemplate";
            _typeNameTable[66] = "Microsoft.UI.Xaml.Controls.DataTemplateSelector";
            _typeNameTable[67] = "WinUI.TableView.TableViewColumnResizeMode";
            _typeNameTable[68] = "WinUI.TableView.TableViewRowDetailsVisibilityMode";
            _typeNameTable[69] = "OracleTools2026.Views.Dialogs.AboutDialog";
            _typeNameTable[70] = "Microsoft.UI.Xaml.Controls.ContentDialog";
            _typeNameTable[71] = "OracleTools2026.Views.Dialogs.DatabaseInfoDialog";
            _typeNameTable[72] = "Microsoft.UI.Xaml.Controls.InfoBar";
            _typeNameTable[73] = "Microsoft.UI.Xaml.Controls.Control";
            _typeNameTable[74] = "Microsoft.UI.Xaml.Controls.InfoBarSeverity";
            _typeNameTable[75] = "Microsoft.UI.Xaml.Controls.Primitives.ButtonBase";
            _typeNameTable[76] = "System.Windows.Input.ICommand";
            _typeNameTable[77] = "Microsoft.UI.Xaml.Controls.IconSource";
            _typeNameTable[78] = "Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings";
            _typeNameTable[79] = "Microsoft.UI.Xaml.Controls.DropDownButton";
            _typeNameTable[80] = "Microsoft.UI.Xaml.Controls.Button";
            _typeNameTable[81] = "OracleTools2026.Views.Dialogs.DirectoryLoginDialog";
            _typeNameTable[82] = "OracleTools2026.ViewModels.Dialogs.DirectoryLoginViewModel";
            _typeNameTable[83] = "Microsoft.UI.Xaml.Controls.SelectorBar";
            _typeNameTable[84] = "System.Collections.Generic.IList`1<Microsoft.UI.Xaml.Controls.SelectorBarItem>";
            _typeNameTable[85] = "Microsoft.UI.Xaml.Controls.SelectorBarItem";
            _typeNameTable[86] = "Microsoft.UI.Xaml.Controls.ItemContainer";
            _typeNameTable[87] = "Microsoft.UI.Xaml.UIElement";
            _typeNameTable[88] = "Microsoft.UI.Xaml.Controls.IconElement";
            _typeNameTable[89] = "Microsoft.UI.Xaml.Controls.NumberBox";
            _typeNameTable[90] = "Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode";
            _typeNameTable[91] = "Windows.Globalization.NumberFormatting.INumberFormatter2";
            _typeNameTable[92] = "Microsoft.UI.Xaml.Media.SolidColorBrush";
            _typeNameTable[93] = "Microsoft.UI.Xaml.TextReadingOrder";
            _typeNameTable[94] = "Microsoft.UI.Xaml.Controls.NumberBoxValidationMode";
            _typeNameTable[95] = "OracleTools2026.Views.Dialogs.LoginDialog";
            _typeNameTable[96] = "OracleTools2026.ViewModels.Dialogs.LoginViewModel";
            _typeNameTable[97] = "Microsoft.UI.Xaml.Controls.ProgressRing";
            _typeNameTable[98] = "Microsoft.UI.Xaml.Controls.ProgressRingTemplateSettings";
            _typeNameTable[99] = "OracleTools2026.Views.HomePage";
            _typeNameTable[100] = "Microsoft.UI.Xaml.Controls.Page";
            _typeNameTable[101] = "Microsoft.UI.Xaml.Controls.TitleBar";
            _typeNameTable[102] = "Microsoft.UI.Xaml.Controls.TitleBarTemplateSettings";
            _typeNameTable[103] = "System.Nullable`1<Boolean>";
            _typeNameTable[104] = "Microsoft.UI.Xaml.Controls.NavigationView";
            _typeNameTable[105] = "Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible";
            _typeNameTable[106] = "Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode";
            _typeNameTable[107] = "System.Collections.Generic.IList`1<Object>";
            _typeNameTable[108] = "Microsoft.UI.Xaml.Controls.AutoSuggestBox";
            _typeNameTable[109] = "Microsoft.UI.Xaml.Controls.NavigationViewDisplayMode";
            _typeNameTable[110] = "Microsoft.UI.Xaml.Controls.StyleSelector";
            _typeNameTable[111] = "Microsoft.UI.Xaml.Controls.NavigationViewOverflowLabelMode";
            _typeNameTable[112] = "Microsoft.UI.Xaml.Controls.NavigationViewSelectionFollowsFocus";
            _typeNameTable[113] = "Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled";
            _typeNameTable[114] = "Microsoft.UI.Xaml.Controls.NavigationViewTemplateSettings";
            _typeNameTable[115] = "Microsoft.UI.Xaml.Controls.NavigationViewItem";
            _typeNameTable[116] = "Microsoft.UI.Xaml.Controls.NavigationViewItemBase";
            _typeNameTable[117] = "Microsoft.UI.Xaml.Controls.InfoBadge";
            _typeNameTable[118] = "Microsoft.UI.Xaml.Controls.ImageIconSource";
            _typeNameTable[119] = "Microsoft.UI.Xaml.Media.ImageSource";
            _typeNameTable[120] = "OracleTools2026.Views.MainWindow";
            _typeNameTable[121] = "Microsoft.UI.Xaml.Window";
            _typeNameTable[122] = "CommunityToolkit.WinUI.Controls.SettingsCard";
            _typeNameTable[123] = "CommunityToolkit.WinUI.Controls.ContentAlignment";
            _typeNameTable[124] = "OracleTools2026.Views.SettingsPage";
            _typeNameTable[125] = "OracleTools2026.ViewModels.Preferences.SettingsViewModel";
            _typeNameTable[126] = "OracleTools2026.Views.ToolPage";
            _typeNameTable[127] = "WinUI.TableView.TableViewTextColumn";
            _typeNameTable[128] = "WinUI.TableView.TableViewBoundColumn";
            _typeNameTable[129] = "OracleTools2026.Views.Tools.DatabaseLinksPage";
            _typeNameTable[130] = "OracleTools2026.ViewModels.DatabaseLinks.DatabaseLinksViewModel";
            _typeNameTable[131] = "Microsoft.UI.Xaml.Controls.RadioButtons";
            _typeNameTable[132] = "WinUI.TableView.TableViewTemplateColumn";
            _typeNameTable[133] = "OracleTools2026.Views.Tools.ExtractDdlPage";
            _typeNameTable[134] = "OracleTools2026.ViewModels.ExtractDdl.ExtractDdlViewModel";
            _typeNameTable[135] = "OracleTools2026.Views.Tools.ExtractUserPage";
            _typeNameTable[136] = "OracleTools2026.ViewModels.ExtractUser.ExtractUserViewModel";
            _typeNameTable[137] = "OracleTools2026.Views.Tools.LockMonitorPage";
            _typeNameTable[138] = "OracleTools2026.ViewModels.LockMonitor.LockMonitorViewModel";
            _typeNameTable[139] = "OracleTools2026.Views.Tools.SchedulerJobsPage";
            _typeNameTable[140] = "OracleTools2026.ViewModels.SchedulerJobs.SchedulerJobsViewModel";
            _typeNameTable[141] = "OracleTools2026.Views.Tools.SessionsPage";
            _typeNameTable[142] = "OracleTools2026.ViewModels.Sessions.SessionsViewModel";
            _typeNameTable[143] = "Microsoft.UI.Xaml.Controls.TreeView";
            _typeNameTable[144] = "Microsoft.UI.Xaml.Controls.TreeViewSelectionMode";
            _typeNameTable[145] = "Microsoft.UI.Xaml.Media.Animation.TransitionCollection";
            _typeNameTable[146] = "System.Collections.Generic.IList`1<Microsoft.UI.Xaml.Controls.TreeViewNode>";
            _typeNameTable[147] = "Microsoft.UI.Xaml.Controls.TreeViewNode";
            _typeNameTable[148] = "Microsoft.UI.Xaml.Controls.TreeViewItem";
            _typeNameTable[149] = "Microsoft.UI.Xaml.Controls.TreeViewItemTemplateSettings";
            _typeNameTable[150] = "OracleTools2026.Views.Tools.UserDetailsPage";
            _typeNameTable[151] = "OracleTools2026.ViewModels.UserDetails.UserDetailsViewModel";
            _typeNameTable[152] = "OracleTools2026.Views.ToolWindow";
            _typeNameTable[153] = "OracleTools2026.Models.ToolDefinition";

            _typeTable = new global::System.Type[154];
            _typeTable[0] = typeof(global::Microsoft.UI.Xaml.Controls.XamlControlsResources);
            _typeTable[1] = typeof(global::Microsoft.UI.Xaml.ResourceDictionary);
            _typeTable[2] = typeof(object);
            _typeTable[3] = typeof(bool);
            _typeTable[4] = typeof(global::Microsoft.UI.Xaml.Controls.ProgressBar);
            _typeTable[5] = typeof(global::Microsoft.UI.Xaml.Controls.Primitives.RangeBase);
            _typeTable[6] = typeof(global::Microsoft.UI.Xaml.Controls.ProgressBarTemplateSettings);
            _typeTable[7] = typeof(global::Microsoft.UI.Xaml.DependencyObject);
            _typeTable[8] = typeof(global::OracleTools2026.Controls.ToolStatusBar);
            _typeTable[9] = typeof(global::Microsoft.UI.Xaml.Controls.UserControl);
            _typeTable[10] = typeof(global::OracleTools2026.ViewModels.ToolViewModelBase);
            _typeTable[11] = typeof(global::CommunityToolkit.Mvvm.ComponentModel.ObservableObject);
            _typeTable[12] = typeof(string);
            _typeTable[13] = typeof(global::WinUI.TableView.TableViewCell);
            _typeTable[14] = typeof(global::Microsoft.UI.Xaml.Controls.ContentControl);
            _typeTable[15] = typeof(global::WinUI.TableView.TableViewCellSlot);
            _typeTable[16] = typeof(global::System.ValueType);
            _typeTable[17] = typeof(global::WinUI.TableView.TableViewColumn);
            _typeTable[18] = typeof(global::WinUI.TableView.TableViewRow);
            _typeTable[19] = typeof(global::Microsoft.UI.Xaml.Controls.ListViewItem);
            _typeTable[20] = typeof(global::WinUI.TableView.TableView);
            _typeTable[21] = typeof(global::Microsoft.UI.Xaml.Controls.ListView);
            _typeTable[22] = typeof(global::Microsoft.UI.Xaml.Controls.ItemsControl);
            _typeTable[23] = typeof(global::Microsoft.UI.Xaml.Controls.ListViewSelectionMode);
            _typeTable[24] = typeof(global::WinUI.TableView.TableViewSelectionUnit);
            _typeTable[25] = typeof(global::System.Enum);
            _typeTable[26] = typeof(global::WinUI.TableView.TableViewCornerButtonMode);
            _typeTable[27] = typeof(global::WinUI.TableView.TableViewGridLinesVisibility);
            _typeTable[28] = typeof(double);
            _typeTable[29] = typeof(global::Microsoft.UI.Xaml.Data.ICollectionView);
            _typeTable[30] = typeof(global::System.Collections.Generic.IList<global::WinUI.TableView.SortDescription>);
            _typeTable[31] = typeof(global::WinUI.TableView.SortDescription);
            _typeTable[32] = typeof(global::WinUI.TableView.SortDirection);
            _typeTable[33] = typeof(global::System.Collections.IComparer);
            _typeTable[34] = typeof(global::System.Func<object, object>);
            _typeTable[35] = typeof(global::System.MulticastDelegate);
            _typeTable[36] = typeof(global::System.Delegate);
            _typeTable[37] = typeof(global::System.Collections.Generic.IList<global::WinUI.TableView.FilterDescription>);
            _typeTable[38] = typeof(global::WinUI.TableView.FilterDescription);
            _typeTable[39] = typeof(global::System.Predicate<object>);
            _typeTable[40] = typeof(global::System.Nullable<global::WinUI.TableView.TableViewCellSlot>);
            _typeTable[41] = typeof(global::System.Collections.Generic.IList<global::WinUI.TableView.TableViewConditionalCellStyle>);
            _typeTable[42] = typeof(global::WinUI.TableView.TableViewConditionalCellStyle);
            _typeTable[43] = typeof(global::Microsoft.UI.Xaml.Style);
            _typeTable[44] = typeof(global::System.Predicate<global::WinUI.TableView.TableViewConditionalCellStyleContext>);
            _typeTable[45] = typeof(global::WinUI.TableView.IColumnFilterHandler);
            _typeTable[46] = typeof(global::WinUI.TableView.ITableViewColumnsCollection);
            _typeTable[47] = typeof(global::Microsoft.UI.Xaml.GridLength);
            _typeTable[48] = typeof(global::System.Nullable<double>);
            _typeTable[49] = typeof(global::System.Nullable<global::WinUI.TableView.TableViewColumnAutoWidthMode>);
            _typeTable[50] = typeof(global::WinUI.TableView.TableViewColumnAutoWidthMode);
            _typeTable[51] = typeof(global::WinUI.TableView.TableViewColumnHeader);
            _typeTable[52] = typeof(global::Microsoft.UI.Xaml.Visibility);
            _typeTable[53] = typeof(global::System.Nullable<int>);
            _typeTable[54] = typeof(int);
            _typeTable[55] = typeof(global::System.Nullable<global::WinUI.TableView.SortDirection>);
            _typeTable[56] = typeof(global::Microsoft.UI.Xaml.Data.Binding);
            _typeTable[57] = typeof(global::System.Collections.Generic.IList<global::WinUI.TableView.GroupDescription>);
            _typeTable[58] = typeof(global::WinUI.TableView.GroupDescription);
            _typeTable[59] = typeof(global::WinUI.TableView.GroupSortMode);
            _typeTable[60] = typeof(global::Microsoft.UI.Xaml.Controls.GroupStyle);
            _typeTable[61] = typeof(global::WinUI.TableView.TableViewGroupState);
            _typeTable[62] = typeof(global::Microsoft.UI.Xaml.Media.Brush);
            _typeTable[63] = typeof(global::Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase);
            _typeTable[64] = typeof(global::WinUI.TableView.TableViewHeadersVisibility);
            _typeTable[65] = typeof(global::Microsoft.UI.Xaml.DataTemplate);
            _typeTable[66] = typeof(global::Microsoft.UI.Xaml.Controls.DataTemplateSelector);
            _typeTable[67] = typeof(global::WinUI.TableView.TableViewColumnResizeMode);
            _typeTable[68] = typeof(global::WinUI.TableView.TableViewRowDetailsVisibilityMode);
            _typeTable[69] = typeof(global::OracleTools2026.Views.Dialogs.AboutDialog);
            _typeTable[70] = typeof(global::Microsoft.UI.Xaml.Controls.ContentDialog);
            _typeTable[71] = typeof(global::OracleTools2026.Views.Dialogs.DatabaseInfoDialog);
            _typeTable[72] = typeof(global::Microsoft.UI.Xaml.Controls.InfoBar);
            _typeTable[73] = typeof(global::Microsoft.UI.Xaml.Controls.Control);
            _typeTable[74] = typeof(global::Microsoft.UI.Xaml.Controls.InfoBarSeverity);
            _typeTable[75] = typeof(global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase);
            _typeTable[76] = typeof(global::System.Windows.Input.ICommand);
            _typeTable[77] = typeof(global::Microsoft.UI.Xaml.Controls.IconSource);
            _typeTable[78] = typeof(global::Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings);
            _typeTable[79] = typeof(global::Microsoft.UI.Xaml.Controls.DropDownButton);
            _typeTable[80] = typeof(global::Microsoft.UI.Xaml.Controls.Button);
            _typeTable[81] = typeof(global::OracleTools2026.Views.Dialogs.DirectoryLoginDialog);
            _typeTable[82] = typeof(global::OracleTools2026.ViewModels.Dialogs.DirectoryLoginViewModel);
            _typeTable[83] = typeof(global::Microsoft.UI.Xaml.Controls.SelectorBar);
            _typeTable[84] = typeof(global::System.Collections.Generic.IList<global::Microsoft.UI.Xaml.Controls.SelectorBarItem>);
            _typeTable[85] = typeof(global::Microsoft.UI.Xaml.Controls.SelectorBarItem);
            _typeTable[86] = typeof(global::Microsoft.UI.Xaml.Controls.ItemContainer);
            _typeTable[87] = typeof(global::Microsoft.UI.Xaml.UIElement);
            _typeTable[88] = typeof(global::Microsoft.UI.Xaml.Controls.IconElement);
            _typeTable[89] = typeof(global::Microsoft.UI.Xaml.Controls.NumberBox);
            _typeTable[90] = typeof(global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode);
            _typeTable[91] = typeof(global::Windows.Globalization.NumberFormatting.INumberFormatter2);
            _typeTable[92] = typeof(global::Microsoft.UI.Xaml.Media.SolidColorBrush);
            _typeTable[93] = typeof(global::Microsoft.UI.Xaml.TextReadingOrder);
            _typeTable[94] = typeof(global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode);
            _typeTable[95] = typeof(global::OracleTools2026.Views.Dialogs.LoginDialog);
            _typeTable[96] = typeof(global::OracleTools2026.ViewModels.Dialogs.LoginViewModel);
            _typeTable[97] = typeof(global::Microsoft.UI.Xaml.Controls.ProgressRing);
            _typeTable[98] = typeof(global::Microsoft.UI.Xaml.Controls.ProgressRingTemplateSettings);
            _typeTable[99] = typeof(global::OracleTools2026.Views.HomePage);
            _typeTable[100] = typeof(global::Microsoft.UI.Xaml.Controls.Page);
            _typeTable[101] = typeof(global::Microsoft.UI.Xaml.Controls.TitleBar);
            _typeTable[102] = typeof(global::Microsoft.UI.Xaml.Controls.TitleBarTemplateSettings);
            _typeTable[103] = typeof(global::System.Nullable<bool>);
            _typeTable[104] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationView);
            _typeTable[105] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible);
            _typeTable[106] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode);
            _typeTable[107] = typeof(global::System.Collections.Generic.IList<object>);
            _typeTable[108] = typeof(global::Microsoft.UI.Xaml.Controls.AutoSuggestBox);
            _typeTable[109] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationViewDisplayMode);
            _typeTable[110] = typeof(global::Microsoft.UI.Xaml.Controls.StyleSelector);
            _typeTable[111] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationViewOverflowLabelMode);
            _typeTable[112] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationViewSelectionFollowsFocus);
            _typeTable[113] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled);
            _typeTable[114] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationViewTemplateSettings);
            _typeTable[115] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationViewItem);
            _typeTable[116] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationViewItemBase);
            _typeTable[117] = typeof(global::Microsoft.UI.Xaml.Controls.InfoBadge);
            _typeTable[118] = typeof(global::Microsoft.UI.Xaml.Controls.ImageIconSource);
            _typeTable[119] = typeof(global::Microsoft.UI.Xaml.Media.ImageSource);
            _typeTable[120] = typeof(global::OracleTools2026.Views.MainWindow);
            _typeTable[121] = typeof(global::Microsoft.UI.Xaml.Window);
            _typeTable[122] = typeof(global::CommunityToolkit.WinUI.Controls.SettingsCard);
            _typeTable[123] = typeof(global::CommunityToolkit.WinUI.Controls.ContentAlignment);
            _typeTable[124] = typeof(global::OracleTools2026.Views.SettingsPage);
            _typeTable[125] = typeof(global::OracleTools2026.ViewModels.Preferences.SettingsViewModel);
            _typeTable[126] = typeof(global::OracleTools2026.Views.ToolPage);
            _typeTable[127] = typeof(global::WinUI.TableView.TableViewTextColumn);
            _typeTable[128] = typeof(global::WinUI.TableView.TableViewBoundColumn);
            _typeTable[129] = typeof(global::OracleTools2026.Views.Tools.DatabaseLinksPage);
            _typeTable[130] = typeof(global::OracleTools2026.ViewModels.DatabaseLinks.DatabaseLinksViewModel);
            _typeTable[131] = typeof(global::Microsoft.UI.Xaml.Controls.RadioButtons);
            _typeTable[132] = typeof(global::WinUI.TableView.TableViewTemplateColumn);
            _typeTable[133] = typeof(global::OracleTools2026.Views.Tools.ExtractDdlPage);
            _typeTable[134] = typeof(global::OracleTools2026.ViewModels.ExtractDdl.ExtractDdlViewModel);
            _typeTable[135] = typeof(global::OracleTools2026.Views.Tools.ExtractUserPage);
            _typeTable[136] = typeof(global::OracleTools2026.ViewModels.ExtractUser.ExtractUserViewModel);
            _typeTable[137] = typeof(global::OracleTools2026.Views.Tools.LockMonitorPage);
            _typeTable[138] = typeof(global::OracleTools2026.ViewModels.LockMonitor.LockMonitorViewModel);
            _typeTable[139] = typeof(global::OracleTools2026.Views.Tools.SchedulerJobsPage);
            _typeTable[140] = typeof(global::OracleTools2026.ViewModels.SchedulerJobs.SchedulerJobsViewModel);
            _typeTable[141] = typeof(global::OracleTools2026.Views.Tools.SessionsPage);
            _typeTable[142] = typeof(global::OracleTools2026.ViewModels.Sessions.SessionsViewModel);
            _typeTable[143] = typeof(global::Microsoft.UI.Xaml.Controls.TreeView);
            _typeTable[144] = typeof(global::Microsoft.UI.Xaml.Controls.TreeViewSelectionMode);
            _typeTable[145] = typeof(global::Microsoft.UI.Xaml.Media.Animation.TransitionCollection);
            _typeTable[146] = typeof(global::System.Collections.Generic.IList<global::Microsoft.UI.Xaml.Controls.TreeViewNode>);
            _typeTable[147] = typeof(global::Microsoft.UI.Xaml.Controls.TreeViewNode);
            _typeTable[148] = typeof(global::Microsoft.UI.Xaml.Controls.TreeViewItem);
            _typeTable[149] = typeof(global::Microsoft.UI.Xaml.Controls.TreeViewItemTemplateSettings);
            _typeTable[150] = typeof(global::OracleTools2026.Views.Tools.UserDetailsPage);
            _typeTable[151] = typeof(global::OracleTools2026.ViewModels.UserDetails.UserDetailsViewModel);
            _typeTable[152] = typeof(global::OracleTools2026.Views.ToolWindow);
            _typeTable[153] = typeof(global::OracleTools2026.Models.ToolDefinition);
        }

        private int LookupTypeIndexByName(string typeName)
        {
            if(_typeNameTable == null)
            {
                InitTypeTables();
            }
            for(int i = 0; i < _typeNameTable.Length; i++)
            {
                if(0 == global::System.String.CompareOrdinal(_typeNameTable[i], typeName))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}

#pragma warning restore 1591
