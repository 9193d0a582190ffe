// Stand-in for the phone: launches the head's main activity as Android would, then prints the
// current screen after the start and after each line typed on stdin, until the end of input.
// Typed lines: type NAME TEXT | tap NAME | pick NAME INDEX | pull NAME | back
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Forms;

// Android gives every app its personal folder, where the app keeps its SQLite file.
Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
Type launcher = Assembly.Load("CrazyPoints_ForClient.Droid").GetTypes()
    .First(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
var activity = System.Activator.CreateInstance(launcher);
// Android passes a null savedInstanceState on a fresh launch, as here, but unlike Android the
// activity is built by reflection and gets no context and no lifecycle call besides OnCreate.
launcher.GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(activity, new object[] { null });
MainThread.Instance.RunUntilIdle();
Show();

for (string line; (line = Console.ReadLine()) != null;)
{
    Console.WriteLine("> " + line);
    string[] words = line.Split(' ', 3);
    Page page = Shell.Current.CurrentPage;
    object target = words.Length > 1 ? page.FindByName(words[1]) : null;
    switch (words[0])
    {
        case "type" when target is Entry entry:
            entry.Text = words.Length > 2 ? words[2] : "";
            break;
        case "tap" when target is Button button:
            ((IButtonController)button).SendClicked();
            break;
        case "tap" when target is View view:
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                tap.SendTapped(view);
            break;
        case "pick" when target is Picker picker && words.Length > 2 && int.TryParse(words[2], out int index):
            picker.SelectedIndex = index;
            break;
        case "pull" when target is ListView list:
            ((IListViewController)list).SendRefreshing();
            break;
        case "back":
            Shell.Current.SendBackButtonPressed();
            break;
        default:
            Console.WriteLine("? type NAME TEXT | tap NAME | pick NAME INDEX | pull NAME | back");
            break;
    }
    MainThread.Instance.RunUntilIdle();
    Show();
}

static void Show()
{
    Page page = Shell.Current.CurrentPage;
    var names = new Dictionary<object, string>();
    foreach (var field in page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
        if (field.GetValue(page) is Element element)
            names[element] = field.Name;
    Console.WriteLine("== " + page.GetType().Name);
    Print(page, names);
}

static void Print(Element parent, Dictionary<object, string> names)
{
    foreach (Element element in ((IElementController)parent).LogicalChildren)
    {
        string name = names.TryGetValue(element, out string found) ? found + ": " : "";
        switch (element)
        {
            case Label label when !string.IsNullOrEmpty(label.Text):
                Console.WriteLine($"  Label {name}{label.Text}");
                break;
            case Entry entry:
                string text = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                Console.WriteLine($"  Entry {name}{text} ({entry.Placeholder})");
                break;
            case Button button:
                Console.WriteLine($"  Button {name}{button.Text}");
                break;
            case Picker picker:
                Console.WriteLine($"  Picker {name}{picker.SelectedItem ?? picker.Title} [{string.Join(" | ", picker.Items)}]");
                break;
            case ZXingBarcodeImageView barcode:
                Console.WriteLine($"  QR {name}{barcode.BarcodeValue}");
                break;
            case ListView list:
                Console.WriteLine($"  List {name.TrimEnd(':', ' ')}");
                foreach (object item in list.ItemsSource ?? Array.Empty<object>())
                {
                    var row = ((ViewCell)list.ItemTemplate.CreateContent()).View;
                    row.BindingContext = item;
                    var labels = row.Descendants().OfType<Label>().Select(label => label.Text);
                    Console.WriteLine("    - " + string.Join(" | ", labels).Replace("\n", " "));
                }
                continue;
            case View view when view.GestureRecognizers.Count > 0:
                Console.WriteLine($"  Tap {name.TrimEnd(':', ' ')}");
                break;
        }
        Print(element, names);
    }
}
