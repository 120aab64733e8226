/*
 * Loads an application resource by URI into a byte array, returning null when no resource stream
 * is found.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Resources;

namespace TortaBex
{
    public class ResourceHelper
    {
        public static byte[] ReadResourceBytes(string resourceName)
        {
            // The name may be a relative or an absolute URI.
            StreamResourceInfo sri = Application.GetResourceStream(new Uri(resourceName, UriKind.RelativeOrAbsolute));
            if (sri != null)
            {
                // The using block disposes the resource stream once its bytes have been copied.
                using (Stream stream = sri.Stream)
                {
                    byte[] result = new byte[stream.Length];
                    stream.Read(result, 0, result.Length);
                    return result;
                }
            }
            else
            {
                return null;
            }
        }
    }
}
