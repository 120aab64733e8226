using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CaldeLor
{
    /// <summary>
    /// Plays the frames in an Image, one every 100 ms (the delay the GIF export writes), from
    /// the moment it is made.
    /// </summary>
    public class GifImageShow
    {
        private readonly List<GifImage> _frames;
        private readonly Image _image;
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
        private int _index;

        public GifImageShow(List<GifImage> frames, Image image)
        {
            _frames = frames;
            _image = image;
            _timer.Tick += (s, e) =>
            {
                if (_frames.Count == 0)
                    return;
                _index = (_index + 1) % _frames.Count;
                _image.Source = _frames[_index].ImageSmall;
            };
            StartAnimate();
        }

        public void StartAnimate()
        {
            _timer.Start();
        }

        public void StopAnimate()
        {
            _timer.Stop();
        }
    }
}
