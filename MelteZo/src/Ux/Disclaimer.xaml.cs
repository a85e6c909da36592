using System;
using MelteZo.Model.Core;
using Microsoft.Maui.Controls;
using NGettext;

namespace MelteZo.Ux;

public partial class Disclaimer : AbsoluteLayout, LocalizableElement
{
    #region Private fields

    AbsoluteLayout _container;

    Action<bool> _actOnDoneButton;

    Action _actOnClosePopup;

    #endregion

    #region Constructor and life cycle

    public Disclaimer()
    {
        InitializeComponent();
    }

    #endregion

    #region Public methods   

    /// <summary>
    /// Перевести строки отображения
    /// </summary>
    /// <param name="catalog">Каталог перевода</param>
    public void ApplyLocalization(ICatalog catalog)
    {
        // The button label is uppercased after translation, so catalog entries hold the
        // normal-case text; ToUpper uses the current culture.
        DoneButton.Text = catalog.GetString("Procedi").ToUpper();
        DontShowAgain.Text = catalog.GetString("Non mostrare più questo messaggio.");
    }

    #endregion

    #region Private properties

    /// <summary>
    /// Контейнер для отображения окна
    /// </summary>
    AbsoluteLayout Container
    {
        get => _container;
        set
        {
            // Skips the change notification when the same container is assigned again.
            if (Equals(_container, value))
                return;

            _container = value;

            OnPropertyChanged(nameof(Container));
        }
    }

    /// <summary>
    /// Действие при нажатии на кнопку подтверждения
    /// </summary>
    Action<bool> ActOnDoneButton
    {
        get => _actOnDoneButton;
        set
        {
            if (Equals(_actOnDoneButton, value))
                return;

            _actOnDoneButton = value;

            OnPropertyChanged(nameof(ActOnDoneButton));
        }
    }

    /// <summary>
    /// Действие при нажатии на кнопку закрытия
    /// </summary>
    Action ActOnClosePopup
    {
        get => _actOnClosePopup;
        set
        {
            if (Equals(_actOnClosePopup, value))
                return;

            _actOnClosePopup = value;

            OnPropertyChanged(nameof(ActOnClosePopup));
        }
    }

    #endregion

    #region Public methods
    /// <summary>
    /// Отобразить окно
    /// </summary>
    public void Show()
    {
        // Start fully transparent before attaching so the first frame does not flash at full
        // opacity before the fade-in.
        Opacity = 0;

        // If Initialize was never called, Container is null and Show only resets opacity without
        // displaying anything.
        Container?.Children.Add(this);

        this.FadeTo(1, 250);
    }

    /// <summary>
    /// Спрятать окно
    /// </summary>
    public void Hide()
    {
        // The fade is not awaited, so removal happens immediately and the fade-out is not visible.
        this.FadeTo(0, 250);

        Container?.Children.Remove(this);
    }

    /// <summary>
    /// Сконфигурировать окно
    /// </summary>
    /// <param name="actOnDoneButton">Действие при нажатии на кнопку подтверждения</param>
    /// <param name="actOnClosePopup">Действие при нажатии на кнопку закрытия</param>
    internal void Configure(Action<bool> actOnDoneButton, Action actOnClosePopup)
    {
        ActOnDoneButton = actOnDoneButton;
        ActOnClosePopup = actOnClosePopup;
    }

    /// <summary>
    /// Инициализировать окно
    /// </summary>
    /// <param name="container">Контейнер для отображения окна</param>
    /// <param name="text">Текст на окне</param>
    internal void Initialize(AbsoluteLayout container, string text)
    {
        // Must run before Show, which attaches the popup to this container.
        Container = container;

        // Text is rendered as HTML, so callers pass markup rather than plain text.
        Description.HtmlText = text;
    }

    #endregion

    #region Event handlers
    /// <summary>
    /// Обработчик нажатия на кнопку закрытия
    /// </summary>
    /// <param name="sender">Объект, инициировавший событие</param>
    /// <param name="e">Параметры события</param>
    void HandleCloseTapped(object sender, EventArgs e)
    {
        // Closing is entirely up to the caller; without Configure, tapping the close icon does
        // nothing.
        ActOnClosePopup?.Invoke();
    }

    /// <summary>
    /// Обработчик нажатия на кнопку подтверждения
    /// </summary>
    /// <param name="sender">Объект, инициировавший событие</param>
    /// <param name="e">Параметры события</param>
    void HandleDoneButtonClicked(object sender, EventArgs e)
    {
        // Passes the checkbox state so the caller decides whether to persist "don't show again";
        // the popup itself never hides here.
        ActOnDoneButton?.Invoke(DontAskAgain.IsChecked);
    }
    #endregion
}
