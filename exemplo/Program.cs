/*
 * Starts the Avalonia desktop application with the Fluent theme. It opens a window whose tabs hold
 * the 3D, Avalonia 2D and Skia 2D map examples.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Themes.Fluent;

namespace Exemplo;

public static class Program
{
    [STAThread]
    public static void Main(string[] args) =>
        AppBuilder.Configure<App>().UsePlatformDetect().StartWithClassicDesktopLifetime(args);
}

public class App : Application
{
    public override void Initialize() => Styles.Add(new FluentTheme());

    public override void OnFrameworkInitializationCompleted()
    {
        // A window is only created under the classic desktop lifetime; base runs afterwards either
        // way.
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            desktop.MainWindow = new JanelaPrincipal();
        base.OnFrameworkInitializationCompleted();
    }
}

/// <summary>The example's window: one tab per map control, each bound to sample data.</summary>
public class JanelaPrincipal : Window
{
    public JanelaPrincipal()
    {
        Title = "Mapas";
        Width = 1000;
        Height = 700;
        // Each Criar runs here, at window construction, so all three map timers start at once,
        // whichever tab is shown.
        Content = new TabControl
        {
            ItemsSource = new List<TabItem>
            {
                new TabItem { Header = "3D", Content = Exemplo3D.Criar() },
                new TabItem { Header = "2D Avalonia", Content = ExemploMapaUI.Criar() },
                new TabItem { Header = "2D Skia", Content = ExemploMapaSkia.Criar() },
            },
        };
    }
}
