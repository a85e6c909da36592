/*
 * Builds the profile settings screen in code: a fixed header above a scrolling body holding
 * avatar, user details, sign-out link and setting rows, each row wired to its tap handler.
 */
using MelteZo.Model.Core;
using MelteZo.Core;
using Microsoft.Maui.Layouts;

namespace MelteZo.Ux;

public partial class SettingsIndex : WizardStep, LocalizableElement
{
#region HELPERS
    private void SetAccessibility()
    {
        AutomationProperties.SetIsInAccessibleTree(this.Header, true);
    }
#endregion

#region LAYOUT
    private SettingsIndex PageContent;
    private AbsoluteLayout Header;
    private Label PageTitle;
    private Label NameInitials;
    private Label Fullname;
    private Label Email;
    private Span SignoutUser;
    private Frame BiometrySettings;
    private Image BiometricTypeIcon;
    private Label BiometricTypeName;
    private Switch BiometricEnableStatusSwitch;
    private Frame EmailSection;
    private Label ChangeEmail;
    private Label ChangePassword;
    private Label NotificationSettingsLabel;
    private Label DeleteProfile;
    private Label Privacy;
    private Label Credits;

    /// <summary>
    /// Row helpers give each section the same frame and make its whole content area tappable.
    /// </summary>
    private void InitializeComponent()
    {
        static object Resource(string key) => Application.Current!.Resources[key];

        static void Place(BindableObject view, Rect bounds, AbsoluteLayoutFlags flags)
        {
            AbsoluteLayout.SetLayoutBounds(view, bounds);
            AbsoluteLayout.SetLayoutFlags(view, flags);
        }

        static Frame SectionFrame() => new Frame
        {
            BackgroundColor = (Color)Resource("white"),
            BorderColor = (Color)Resource("whiteThree"),
            CornerRadius = 0,
            MinimumHeightRequest = 62,
            Padding = new Thickness(10, 0, 10, 0)
        };

        static AbsoluteLayout SectionContent(EventHandler<TappedEventArgs> tapped)
        {
            var content = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            content.GestureRecognizers.Add(tap);
            return content;
        }

        static Image SectionIcon(string file, Rect bounds)
        {
            var icon = new Image
            {
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile(file)
            };
            Place(icon, bounds, AbsoluteLayoutFlags.All);
            return icon;
        }

        static Label SectionLabel(string text, Rect bounds)
        {
            var label = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Start,
                Style = (Style)Resource("RalText5SemiBold"),
                Text = text,
                VerticalOptions = LayoutOptions.Center
            };
            Place(label, bounds, AbsoluteLayoutFlags.All);
            return label;
        }

        static BoxView SectionSpacer() => new BoxView
        {
            Color = (Color)Resource("whiteTwo"),
            HeightRequest = 20
        };

        var iconBounds = new Rect(0.045, 0.555555556, 0.048, 0.285714286);
        var labelBounds = new Rect(0.232727273, 0.556818182, 0.4, 0.301587302);
        var linkLabelBounds = new Rect(0.102857143, 0, 0.533333333, 1);
        var rowBounds = new Rect(0, 0, 1, 0.092953523);

        PageContent = this;
        Place(this, new Rect(0, 0, 1, 1), AbsoluteLayoutFlags.All);
        BackgroundColor = (Color)Resource("whiteTwo");
        SetValue(Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

        // Header
        Header = new AbsoluteLayout
        {
            BackgroundColor = (Color)Resource("white")
        };
        Place(Header, new Rect(0, 0, 1, 0.0938023451), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.SizeProportional);

        PageTitle = new Label
        {
            FontSize = 14,
            HorizontalTextAlignment = TextAlignment.Center,
            Opacity = 0.8,
            Style = (Style)Resource("MontTitle1"),
            Text = "*Profilo",
            VerticalTextAlignment = TextAlignment.Center
        };
        Place(PageTitle, new Rect(0, 0, 1, 1), AbsoluteLayoutFlags.All);
        Header.Children.Add(PageTitle);

        var headerLine = new BoxView
        {
            BackgroundColor = Colors.Transparent,
            Color = (Color)Resource("whiteThree"),
            HeightRequest = 1,
            MinimumHeightRequest = 1
        };
        Place(headerLine, new Rect(0, 1, 1, 1), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
        Header.Children.Add(headerLine);
        Children.Add(Header);

        // Page body
        var scrollView = new ScrollView
        {
            Padding = new Thickness(0, 0, 0, 50)
        };
        Place(scrollView, new Rect(0, 1, 1, 0.9), AbsoluteLayoutFlags.All);

        var pageBody = new VerticalStackLayout();

        var avatar = new Grid
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 200,
            HeightRequest = 100
        };
        avatar.Children.Add(new Image
        {
            Source = ImageSource.FromFile("avatar_icon"),
            Aspect = Aspect.AspectFit,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 70,
            HeightRequest = 70
        });
        NameInitials = new Label
        {
            FontSize = 18,
            HorizontalOptions = LayoutOptions.Center,
            Style = (Style)Resource("MontTitle1"),
            Text = "*MR",
            VerticalOptions = LayoutOptions.Center
        };
        avatar.Children.Add(NameInitials);
        pageBody.Children.Add(avatar);

        var userInfo = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            Spacing = 0
        };
        Fullname = new Label
        {
            FontSize = 18,
            HorizontalOptions = LayoutOptions.Center,
            Style = (Style)Resource("MontTitle2"),
            Text = "*Mario Rossi",
            VerticalOptions = LayoutOptions.Center
        };
        userInfo.Children.Add(Fullname);
        Email = new Label
        {
            FontSize = 12,
            HorizontalOptions = LayoutOptions.Center,
            Style = (Style)Resource("MontText6"),
            Text = "*mario.rossi@mail.example",
            VerticalOptions = LayoutOptions.Center
        };
        userInfo.Children.Add(Email);

        SignoutUser = new Span
        {
            Text = "*Esci",
            TextDecorations = TextDecorations.Underline
        };
        var signout = new Label
        {
            FontSize = 14,
            HorizontalOptions = LayoutOptions.Center,
            Margin = new Thickness(0, 4, 0, 0),
            Style = (Style)Resource("MontText3"),
            TextDecorations = TextDecorations.Underline,
            VerticalOptions = LayoutOptions.Center,
            FormattedText = new FormattedString { Spans = { SignoutUser } }
        };
        var signoutTap = new TapGestureRecognizer();
        signoutTap.Tapped += SignoutTapped;
        signout.GestureRecognizers.Add(signoutTap);
        userInfo.Children.Add(signout);
        pageBody.Children.Add(userInfo);

        var userInfoLine = new BoxView
        {
            BackgroundColor = Colors.Transparent,
            Color = (Color)Resource("whiteThree"),
            IsVisible = false
        };
        Place(userInfoLine, new Rect(0, 1, 1, 0.008), AbsoluteLayoutFlags.All);
        pageBody.Children.Add(userInfoLine);

        // Settings sections
        var sections = new VerticalStackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Start
        };
        Place(sections, new Rect(0, 0.95, 1, -1), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

        BiometrySettings = SectionFrame();
        BiometrySettings.IsVisible = false;
        BiometrySettings.Margin = new Thickness(0, 20, 0, 0);
        var biometryContent = SectionContent(OnSwitchTapped);
        BiometricTypeIcon = SectionIcon("biometric_finger_print_icon.png", new Rect(0.045, 0.5, 0.048, 0.285714286));
        biometryContent.Children.Add(BiometricTypeIcon);
        BiometricTypeName = SectionLabel("*Face ID", new Rect(0.232727273, 0.5, 0.4, 0.301587302));
        biometryContent.Children.Add(BiometricTypeName);
        BiometricEnableStatusSwitch = new Switch
        {
            HorizontalOptions = LayoutOptions.Center,
            OnColor = Color.FromRgb(63, 168, 244),
            ThumbColor = Colors.White
        };
        Place(BiometricEnableStatusSwitch, new Rect(0.94, 0.5, 0.106666667, 0.380952381), AbsoluteLayoutFlags.All);
        BiometricEnableStatusSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsOn", BindingMode.TwoWay));
        BiometricEnableStatusSwitch.Toggled += BiometricStateChanged;
        biometryContent.Children.Add(BiometricEnableStatusSwitch);
        BiometrySettings.Content = biometryContent;
        sections.Children.Add(BiometrySettings);
        sections.Children.Add(SectionSpacer());

        var credentials = new VerticalStackLayout();

        EmailSection = SectionFrame();
        EmailSection.Margin = new Thickness(0, 0, 0, -1);
        var emailContent = SectionContent(ChangeEmailTapped);
        emailContent.Children.Add(SectionIcon("change_email_icon.png", iconBounds));
        ChangeEmail = SectionLabel("*Modifica email", labelBounds);
        emailContent.Children.Add(ChangeEmail);
        EmailSection.Content = emailContent;
        credentials.Children.Add(EmailSection);

        var passwordSection = SectionFrame();
        AbsoluteLayout.SetLayoutBounds(passwordSection, rowBounds);
        var passwordContent = SectionContent(ChangePasswordTapped);
        passwordContent.Children.Add(SectionIcon("lock_icon.png", iconBounds));
        ChangePassword = SectionLabel("*Modifica password", labelBounds);
        passwordContent.Children.Add(ChangePassword);
        passwordSection.Content = passwordContent;
        credentials.Children.Add(passwordSection);

        sections.Children.Add(credentials);
        sections.Children.Add(SectionSpacer());

        var notificationsSection = SectionFrame();
        notificationsSection.IsVisible = false;
        var notificationsContent = SectionContent(NotificationSettingsTapped);
        notificationsContent.Children.Add(SectionIcon("icon_notifications.png", iconBounds));
        NotificationSettingsLabel = SectionLabel("*Imposta notifiche", labelBounds);
        notificationsContent.Children.Add(NotificationSettingsLabel);
        notificationsSection.Content = notificationsContent;
        sections.Children.Add(notificationsSection);
        sections.Children.Add(SectionSpacer());

        var deleteProfileSection = SectionFrame();
        deleteProfileSection.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAnotherSectionVisible"));
        var deleteProfileContent = SectionContent(DeleteProfileTapped);
        deleteProfileContent.Children.Add(SectionIcon("delete_profile_icon.png", iconBounds));
        DeleteProfile = SectionLabel("*Cancella Profilo", labelBounds);
        deleteProfileContent.Children.Add(DeleteProfile);
        deleteProfileSection.Content = deleteProfileContent;
        sections.Children.Add(deleteProfileSection);
        sections.Children.Add(SectionSpacer());

        var links = new VerticalStackLayout();

        var privacySection = SectionFrame();
        AbsoluteLayout.SetLayoutBounds(privacySection, rowBounds);
        privacySection.Margin = new Thickness(0, 0, 0, -1);
        var privacyContent = SectionContent(PrivacyTapped);
        Privacy = SectionLabel("*Privacy", linkLabelBounds);
        privacyContent.Children.Add(Privacy);
        privacyContent.Children.Add(SectionIcon("external_link_icon.png", new Rect(0.915966387, 0, 0.048, 1)));
        privacySection.Content = privacyContent;
        links.Children.Add(privacySection);

        var creditsSection = SectionFrame();
        AbsoluteLayout.SetLayoutBounds(creditsSection, rowBounds);
        var creditsContent = SectionContent(CreditsTapped);
        Credits = SectionLabel("*Credits", linkLabelBounds);
        creditsContent.Children.Add(Credits);
        creditsSection.Content = creditsContent;
        links.Children.Add(creditsSection);

        sections.Children.Add(links);

        pageBody.Children.Add(sections);
        scrollView.Content = pageBody;
        Children.Add(scrollView);
    }
#endregion
}
