using MelteZo.Model.Core;

namespace MelteZo.Ux;

public partial class CardInfoBoxEx : StackLayout, LocalizableElement
{
    public CardInfoBoxEx()
    {
        InitializeComponent();
    }

    public void ApplyLocalization(NGettext.ICatalog catalog)
    {
        
    }

    public void Configure(CardInfoElement cardInfoElement, Func<Task> actOnRetry)
    {
        // The XAML binds CurrentState and every displayed text to this object.
        this.BindingContext = cardInfoElement;
    }

    public void Initialize()
    {
       
    }

    public void StartProgressAnimation(double progress)
    {

        // Out-of-range input is clamped rather than rejected, so -5 draws an empty ring and 120 a
        // full one.
        if (progress < 0)
            progress = 0;

        if (progress > 100)
            progress = 100;

        // Clamped progress is a percentage from 0 to 100; the ring takes a fraction from 0 to 1,
        // e.g. 75 becomes 0.75.
        double normalized = progress / 100f;

        // Atualiza o valor no estado do componente
        this.CircularProgress.Progress = normalized;

            // Animação do arco do progressRing
            this.CircularProgress.Animate(
                "ProgressAnimation",
                new Animation(
                    v => this.CircularProgress.Progress = v,
                    this.CircularProgress.Progress,    // valor inicial (double)
                    normalized),                       // valor final   (double)
                16,                                 // intervalo entre quadros em ms
                500);                                // duração em ms


    }
}
