/*
 * Keeps a process-wide list that assigns image numbers to pairs of image key and index, so a pair
 * seen in a queue_image_data command always gets the same number: its position in the list. One
 * lock guards the list, which only grows until ClearPrinterObjects empties it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quaneren.Core.Plotting.Printing;

namespace Quaneren.Plotting.Drivers
{
    /// <summary>
    /// Pairs a key of stored image codes with an index into them.
    /// </summary>
    public class ImageDataInfo
    {
        public Guid Key;
        public Int32 Index;
    }

    public static class PrinterQueue
    {
        static readonly object _lock = new object();
        static readonly List<ImageDataInfo> _data = new List<ImageDataInfo>();

        public static void ClearPrinterObjects()
        {
            lock (_lock)
            {
                _data.Clear();
            }
        }

        /// <summary>
        /// Expects exactly three space-separated parts: a GUID, an integer index and a third part
        /// that is not checked. A new pair is appended and returned with its position as
        /// imageNumber, so the first pair gets 0. A pair already listed returns null with its
        /// existing position, and malformed input returns null with -1.
        /// </summary>
        public static ImageDataInfo ParseQueueImageDataString(string command, out Int32 imageNumber)
        {
            imageNumber = -1;
            try
            {
                var result = new ImageDataInfo();
                var pieces = command.Split(' ');
                if (pieces.Length != 3)
                {
                    return null;
                }

                if (!Guid.TryParse(pieces[0], out result.Key))
                {
                    return null;
                }

                if (!Int32.TryParse(pieces[1], out result.Index))
                {
                    return null;
                }

                lock (_lock)
                {
                    for (int i = 0; i < _data.Count; ++i)
                    {
                        ImageDataInfo info = _data[i];
                        // We already have this info queued
                        if (result.Key.Equals(info.Key) && result.Index.Equals(info.Index))
                        {
                            imageNumber = i;
                            return null;
                        }
                    }

                    // This info isn't queued, add it
                    imageNumber = _data.Count;
                    _data.Add(result);

                    return result;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Glyph numbers and -4, -2 and -3 succeed with null data because they need no stored
        /// codes; any other number succeeds only when it indexes the list.
        /// </summary>
        public static bool LookupImageData(String imageNumberString, out Int32 imageNumber, out ImageDataInfo data)
        {
            data = null;

            if (!Int32.TryParse(imageNumberString, NumberStyles.Integer, CultureInfo.InvariantCulture, out imageNumber))
            {
                return false;
            }

            if (PrinterNozzleManager.IsGlyphImageNumber(imageNumber))
            {
                return true;
            }

            if (imageNumber == -4 || imageNumber == -2 || imageNumber == -3)
            {
                return true;
            }

            lock (_lock)
            {
                if (imageNumber >= 0 && imageNumber < _data.Count)
                {
                    data = _data[imageNumber];
                    return true;
                }
            }

            return false;
        }
    }
}
