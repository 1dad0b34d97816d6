// Stand-in for the old CadShot's camera server. Run on this machine, it serves over HTTP, at the ImageUri and
// CalibrationUri of the old CadShot's settings, the photo (the JPEG file given at start, read at each request)
// and the camera's calibration (the file given at start: read with GET, checked with HEAD, replaced with PUT;
// it need not exist until the first calibration is stored).
//
//     mono CadShotCamera.exe <photo.jpg> <cals.dat> [image URL [calibration URL]]
//
// The URLs default to the settings' defaults, http://localhost:8080/image.jpg and http://localhost:8080/cals.dat.
using System;
using System.IO;
using System.Net;

namespace CadShotCamera
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: CadShotCamera.exe <photo.jpg> <cals.dat> [image URL [calibration URL]]");
                return 1;
            }

            var image = new Uri(args.Length > 2 ? args[2] : "http://localhost:8080/image.jpg");
            var calibration = new Uri(args.Length > 3 ? args[3] : "http://localhost:8080/cals.dat");
            var http = new HttpListener();
            http.Prefixes.Add(image.GetLeftPart(UriPartial.Authority) + "/");
            if (calibration.GetLeftPart(UriPartial.Authority) != image.GetLeftPart(UriPartial.Authority))
            {
                http.Prefixes.Add(calibration.GetLeftPart(UriPartial.Authority) + "/");
            }

            http.Start();
            Console.WriteLine($"Camera server: photo {image} ({args[0]}), calibration {calibration} ({args[1]})");
            while (true)
            {
                var context = http.GetContext();
                Answer(context, args[0], args[1], image.AbsolutePath, calibration.AbsolutePath);
                Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath} {context.Response.StatusCode}");
                context.Response.Close();
            }
        }

        private static void Answer(HttpListenerContext context, string imageFile, string calibrationFile, string imagePath, string calibrationPath)
        {
            string method = context.Request.HttpMethod;
            string path = context.Request.Url.AbsolutePath;
            string file = path == imagePath && method == "GET" ? imageFile
                : path == calibrationPath && (method == "GET" || method == "HEAD") ? calibrationFile
                : null;

            if (path == calibrationPath && method == "PUT")
            {
                // The calibration is replaced; an empty answer tells the client it was stored.
                using (var stream = File.Create(calibrationFile))
                {
                    context.Request.InputStream.CopyTo(stream);
                }
            }
            else if (file == null || !File.Exists(file))
            {
                context.Response.StatusCode = 404;
            }
            else
            {
                byte[] body = File.ReadAllBytes(file);
                context.Response.ContentLength64 = body.Length;
                if (method == "GET")
                {
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
            }
        }
    }
}
