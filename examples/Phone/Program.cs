// Plays the phone for the app: starts it as the phone does, then takes the user's actions from
// standard input, one a line, and after each prints the page as the screen shows it and the Start
// screen's tiles. Usage: dotnet run --project examples/Phone -- STORE
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using HackedTileLibrary;
using WindowsPhone;

public static class Program
{
    /// <summary>
    /// Exits with 2 unless given exactly one argument; otherwise opens the store at its full path,
    /// starts the app, prints the first page, then runs one action per input line until the phone
    /// closes or input ends, closing the phone and returning 0 either way.
    /// </summary>
    public static int Main(string[] Args)
    {
        if (Args.Length != 1)
        {
            Console.Error.WriteLine("usage: dotnet run --project examples/Phone -- STORE");
            return 2;
        }
        Phone.Open(Path.GetFullPath(Args[0]));
        Phone.Start(typeof(DalveVo.TileWorldClock.App));
        Print();
        string Line;
        while (!Phone.Closed && (Line = Console.ReadLine()) != null)
        {
            // Blank lines are skipped without being echoed or printing the page again.
            if (Line.Trim().Length == 0)
                continue;
            Console.WriteLine("> " + Line.Trim());
            try
            {
                Do(Line.Trim());
            }
            catch (ArgumentException Error)
            {
                Console.WriteLine("! " + Error.Message);
            }
            catch (Exception Error)
            {
                // Other exceptions go to Phone.Unhandled first; only when it returns false is the
                // innermost exception's message printed.
                if (!Phone.Unhandled(Error))
                    Console.WriteLine("! the app stopped: " + Error.GetBaseException().Message);
            }
            if (!Phone.Closed)
                Print();
        }
        Phone.Close();
        return 0;
    }

    private static void Do(string Line)
    {
        // At most three words: "type Box hello world" gives type, Box, hello world, and Rest is
        // "Box hello world", everything after the first word.
        var Words = Line.Split(' ', 3);
        var Rest = Line.Substring(Words[0].Length).Trim();
        switch (Words[0])
        {
            case "tap":
                Phone.Tap(Find<UIElement>(Rest));
                break;
            case "select":
                var List = Find<Selector>(Words[1]);
                int Index;
                if (!int.TryParse(Words[2], out Index))
                    Index = List.ItemElements.FindIndex(E => Describe(E) == Words[2]);
                if (Index < 0 || Index >= List.Shown.Count)
                    throw new ArgumentException("no item " + Words[2] + " in " + Words[1]);
                List.SelectedIndex = Index;
                Phone.Pump();
                break;
            case "type":
                // With no third word the box is cleared, so "type Box" sets Text to an empty
                // string.
                Find<TextBox>(Words[1]).Text = Words.Length > 2 ? Words[2] : "";
                Phone.Pump();
                break;
            case "click":
                var Bar = Phone.Page.ApplicationBar;
                // Buttons are searched before menu items and matched on their whole Text, so the
                // text may contain spaces; the first match wins.
                var Item = Bar == null ? null : Bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(Bar.MenuItems.Cast<ApplicationBarMenuItem>()).FirstOrDefault(I => I.Text == Rest);
                if (Item == null)
                    throw new ArgumentException("no app bar button or menu item " + Rest);
                Phone.Click(Item);
                break;
            case "back":
                Phone.Back();
                break;
            case "wait":
                Phone.Wait(TimeSpan.FromSeconds(double.Parse(Rest)));
                break;
            case "agent":
                if (!Phone.RunAgent())
                    Console.WriteLine("(the agent is not scheduled)");
                break;
            case "agents":
                // Only "agents on" enables agents; any other text, or none, disables them.
                Phone.BackgroundAgentsEnabled = Rest == "on";
                break;
            default:
                throw new ArgumentException("unknown action " + Words[0] + "; use tap, select, type, click, back, wait, agent or agents");
        }
    }

    private static T Find<T>(string Name) where T : class
    {
        var Found = Phone.Page.FindName(Name) as T;
        if (Found == null)
            throw new ArgumentException("no " + typeof(T).Name + " named " + Name + " on this page");
        return Found;
    }

    private static void Print()
    {
        Console.WriteLine("== " + Phone.Page.GetType().Name);
        Print(Phone.Page.Content as FrameworkElement, "  ");
        var Bar = Phone.Page.ApplicationBar;
        if (Bar != null)
            Console.WriteLine("  app bar: " + string.Join("  ", Bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(Bar.MenuItems.Cast<ApplicationBarMenuItem>())
                .Select(I => "[" + I.Text + (I.IsEnabled ? "" : " (disabled)") + "]")));
        // Each pinned tile prints its navigation URI, plus the image path of a HackedWideIconTile,
        // or the background image and back title and content of a StandardTileData when set.
        foreach (var Tile in ShellTile.ActiveTiles)
        {
            var Data = Tile.Data as StandardTileData;
            var Wide = Tile.Data as HackedWideIconTile;
            Console.WriteLine("  tile " + Tile.NavigationUri + (Wide != null ? "  wide image " + Wide.ImagePath : "")
                + (Data != null && Data.BackgroundImage != null ? "  image " + Data.BackgroundImage : "")
                + (Data != null && Data.BackTitle != null ? "  back: " + Data.BackTitle + " " + Data.BackContent : ""));
        }
    }

    private static void Print(FrameworkElement Element, string Indent)
    {
        // ListPicker is tested first so it prints as one line of header and selected item; other
        // selectors list every item with its index, " *" marking the selected one.
        var Picker = Element as ListPicker;
        if (Picker != null)
            Console.WriteLine(Indent + Picker.Header + ": " + Picker.SelectedItem);
        else if (Element is Selector)
        {
            var List = (Selector)Element;
            Console.WriteLine(Indent + List.Name + ":");
            for (int i = 0; i < List.ItemElements.Count; i++)
                Console.WriteLine(Indent + (i == List.SelectedIndex ? " *" : "  ") + i + " " + Describe(List.ItemElements[i]));
        }
        else if (Element is TextBox)
            Console.WriteLine(Indent + Element.Name + ": [" + ((TextBox)Element).Text + "]");
        else if (Element is TextBlock || Element is Image)
            Console.WriteLine(Indent + Describe(Element));
        else if (Element != null)
            foreach (var Child in Element.Elements)
                Print(Child, Indent);
    }

    private static string Describe(FrameworkElement Element)
    {
        var Bitmap = (Element as Image)?.Source as BitmapSource;
        if (Bitmap != null)
            return "image " + Bitmap.PixelWidth + "x" + Bitmap.PixelHeight;
        // Anything that is neither image nor text block gives its children's descriptions joined
        // by spaces, e.g. "London image 173x173" for a panel holding both; with no children it
        // gives an empty string.
        return (Element as TextBlock)?.Text ?? string.Join(" ", Element.Elements.Select(Describe));
    }
}
