/*
 * Builds the row entirely in code, binding every visible value and command by property name to the
 * row's BindingContext, so one view serves whatever stage it is given. The isSortable flag is
 * fixed at construction and decides which right-hand controls exist.
 */
using MelteZo.Model;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace MelteZo.Ux;

/// <summary>
/// A row of the direction stages list, bound to a DisplayItineraryPlace: the stage icon between
/// the dotted lines joining it to the stages above and below, the stage name (a tap runs
/// StageClickedCommand with the stage), and on the right either the switch icon (when the stage
/// IsSwitchable, runs SwitchStageCommand) or, in a sortable list, the remove icon (runs
/// RemoveStageCommand with the stage) and the drag handle.
/// </summary>
public class DirectionStageView : ContentView
{
    /// <summary>
    /// LineColor is shared by the dotted lines and the name box's border; TextColor is shared by
    /// the name and the glyphs.
    /// </summary>
    private static readonly Color LineColor = Color.FromArgb("#B2B2B2");
    private static readonly Color TextColor = Color.FromArgb("#1D204C");

    public DirectionStageView(bool isSortable)
    {
        // Columns: 50 for the stage path, the rest for the name, then two 40-wide slots, with
        // right padding of 20 keeping the last slot off the edge. Outside sortable mode column 2
        // stays empty.
        var row = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(50), new ColumnDefinition(GridLength.Star), new ColumnDefinition(40), new ColumnDefinition(40) },
            Padding = new Thickness(0, 0, 20, 0)
        };

        // The star rows above and below the auto-sized icon share the leftover height, so the
        // lines run from the icon to the row's top and bottom edges.
        var path = new Grid
        {
            RowDefinitions = { new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) }
        };
        path.Add(DottedLine(nameof(DisplayItineraryPlace.TopDottedIsVisible)), 0, 0);
        var icon = new Image { Aspect = Aspect.AspectFit, HeightRequest = 20, WidthRequest = 20 };
        icon.SetBinding(Image.SourceProperty, nameof(DisplayItineraryPlace.ItineraryIcon));
        path.Add(icon, 0, 1);
        path.Add(DottedLine(nameof(DisplayItineraryPlace.BottomDottedIsVisible)), 0, 2);
        row.Add(path, 0);

        var name = new Label
        {
            FontSize = 14,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1,
            TextColor = TextColor,
            VerticalOptions = LayoutOptions.Center
        };
        name.SetBinding(Label.TextProperty, nameof(DisplayItineraryPlace.ItineraryDenomination));
        var nameBox = new Border
        {
            Content = name,
            Padding = new Thickness(12, 0),
            Stroke = LineColor,
            StrokeShape = new RoundRectangle { CornerRadius = 4 },
            StrokeThickness = 1,
            Margin = new Thickness(0, 8)
        };
        nameBox.GestureRecognizers.Add(Tap(nameof(DisplayItineraryPlace.StageClickedCommand), withStage: true));
        row.Add(nameBox, 1);

        if (isSortable)
        {
            var remove = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 14,
                Source = "close_icon_gray"
            };
            remove.GestureRecognizers.Add(Tap(nameof(DisplayItineraryPlace.RemoveStageCommand), withStage: true));
            row.Add(remove, 2);

            // The handle glyph carries no gesture recognizer of its own.
            row.Add(Glyph("≡"), 3);
        }
        else
        {
            var switchStages = Glyph("⇅");
            // Visibility follows IsSwitchable, and the tap sends SwitchStageCommand with no
            // parameter.
            switchStages.SetBinding(IsVisibleProperty, nameof(DisplayItineraryPlace.IsSwitchable));
            switchStages.GestureRecognizers.Add(Tap(nameof(DisplayItineraryPlace.SwitchStageCommand), withStage: false));
            row.Add(switchStages, 3);
        }

        Content = row;
    }

    private static BoxView DottedLine(string isVisiblePath)
    {
        // A 1-wide BoxView centred in the 50 column stands for the line; its visibility is bound
        // so each stage can hide the segment above or below it.
        var line = new BoxView { Color = LineColor, HorizontalOptions = LayoutOptions.Center, WidthRequest = 1 };
        line.SetBinding(IsVisibleProperty, isVisiblePath);
        return line;
    }

    private static Label Glyph(string text) => new()
    {
        FontSize = 20,
        HorizontalTextAlignment = TextAlignment.Center,
        Text = text,
        TextColor = TextColor,
        VerticalTextAlignment = TextAlignment.Center
    };

    private static TapGestureRecognizer Tap(string commandPath, bool withStage)
    {
        var tap = new TapGestureRecognizer();
        tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
        if (withStage)
        {
            // The path "." binds the whole BindingContext, so the command receives the
            // DisplayItineraryPlace itself.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
        }
        return tap;
    }
}
