// Stand-in for Xamarin.Essentials' platform half: sharing hands the text to the phone, which
// prints it.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class ShareTextRequest
    {
        public string Text { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine("[Share] " + request.Text);
            return Task.CompletedTask;
        }
    }
}
