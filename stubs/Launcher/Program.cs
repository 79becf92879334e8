// Stand-in for the phone: points the app at the given API server, starts SplashActivity the way
// Android starts a launcher activity, then prints the page shown (its title and texts). Page dialogs
// are printed and answered with the first choice by the platform stand-in.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using SynoNo.Core;
using SynoNo.Droid;
using Xamarin.Forms;

if (args.Length != 1)
{
    Console.Error.WriteLine("usage: dotnet run --project stubs/Launcher -- http://127.0.0.1:PORT/");
    return 2;
}

AppSettings.SportyApiDomain = args[0];
// The app keeps its database and videos in the personal folder, which must exist.
Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));

StandInActivityManager.Launch(new SplashActivity());
// Lets the first page finish appearing (its view models load in the background).
Thread.Sleep(2000);
Print(Shown(Application.Current.MainPage));
return 0;

static Page Shown(Page page) => page switch
{
    MasterDetailPage md => Shown(md.Detail),
    NavigationPage np => Shown(np.CurrentPage),
    _ => page,
};

static void Print(Page page)
{
    Console.WriteLine($"[page] {page.GetType().Name}: {page.Title}");
    foreach (var text in Texts(page).Where(t => !string.IsNullOrWhiteSpace(t)))
    {
        Console.WriteLine("  " + text);
    }
}

static System.Collections.Generic.IEnumerable<string> Texts(Element element)
{
    switch (element)
    {
        case Label label:
            yield return label.Text;
            break;
        case Button button:
            yield return "[" + button.Text + "]";
            break;
        case Entry entry:
            yield return "<" + (entry.Text ?? entry.Placeholder) + ">";
            break;
    }

    foreach (var child in ((IElementController) element).LogicalChildren)
    {
        foreach (var text in Texts(child))
        {
            yield return text;
        }
    }
}
