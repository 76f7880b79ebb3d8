// Stand-ins for the Java classes of the phone that the game reaches through the bridge: Android
// views and layout constants that keep their state, the Unity player activity (runOnUiThread runs
// the runnable on the next frame; a touch reaches the views over the game first), and the gzip
// plugin class com.tkyaji.gziputil.GZipUtil, which does real gzip through System.IO.Compression.
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace AndroidStandIns
{
    [JavaClass("android.view.View")]
    public class View
    {
        public static int VISIBLE = 0;
        public static int GONE = 8;

        public View()
        {
        }

        public View(Activity context)
        {
        }

        public int Visibility { get; private set; }
        public FrameLayoutParams LayoutParams { get; internal set; }

        public void setVisibility(int visibility)
        {
            Visibility = visibility;
        }

        public void setLayoutParams(FrameLayoutParams layoutParams)
        {
            LayoutParams = layoutParams;
        }

        /// <summary>
        /// Android paints the view's background in this color, but this stub drops it.
        /// </summary>
        public void setBackgroundColor(int color)
        {
        }
    }

    [JavaClass("android.widget.TextView")]
    public class TextView : View
    {
        public TextView(Activity context) : base(context)
        {
        }

        public string Text { get; private set; } = string.Empty;

        public void setText(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Text size, color and gravity are dropped here, unlike Android, which applies them to the
        /// text view. Only the text itself is kept.
        /// </summary>
        public void setTextSize(float size)
        {
        }

        public void setTextColor(int color)
        {
        }

        public void setGravity(int gravity)
        {
        }
    }

    [JavaClass("android.widget.FrameLayout")]
    public class FrameLayout : View
    {
        public FrameLayout()
        {
        }

        public FrameLayout(Activity context) : base(context)
        {
        }

        public List<View> Children { get; } = new List<View>();
        internal AndroidJavaProxy TouchListener { get; private set; }

        public void addView(View child)
        {
            Children.Add(child);
        }

        public void setOnTouchListener(AndroidJavaProxy listener)
        {
            TouchListener = listener;
        }
    }

    [JavaClass("android.view.Gravity")]
    public static class Gravity
    {
        public static int CENTER_HORIZONTAL = 1;
        public static int LEFT = 3;
        public static int RIGHT = 5;
        public static int CENTER = 17;
        public static int TOP = 48;
        public static int BOTTOM = 80;
    }

    [JavaClass("android.graphics.Color")]
    public static class Color
    {
        public static int WHITE = -1;

        public static int argb(int alpha, int red, int green, int blue)
        {
            return (alpha << 24) | (red << 16) | (green << 8) | blue;
        }
    }

    [JavaClass("android.view.ViewGroup$LayoutParams")]
    public static class ViewGroupLayoutParams
    {
        public static int MATCH_PARENT = -1;
        public static int WRAP_CONTENT = -2;
    }

    [JavaClass("android.widget.FrameLayout$LayoutParams")]
    public class FrameLayoutParams
    {
        public FrameLayoutParams(int width, int height) : this(width, height, -1)
        {
        }

        /// <summary>
        /// Width and height are not stored, unlike Android's layout params, which keep them. Only
        /// gravity is kept.
        /// </summary>
        public FrameLayoutParams(int width, int height, int gravity)
        {
            Gravity = gravity;
        }

        public int Gravity { get; private set; }

        /// <summary>
        /// Margins are dropped here, whereas Android applies them to where the view is placed.
        /// </summary>
        public void setMargins(int left, int top, int right, int bottom)
        {
        }
    }

    [JavaClass("com.unity3d.player.UnityPlayer")]
    public static class UnityPlayer
    {
        public static Activity currentActivity { get; } = new Activity();
    }

    /// <summary>
    /// The game's activity: views added to it cover the game.
    /// </summary>
    public class Activity
    {
        public List<View> ContentViews { get; } = new List<View>();

        public void runOnUiThread(AndroidJavaRunnable runnable)
        {
            EngineLoop.Schedule(() => runnable());
        }

        public void addContentView(View view, FrameLayoutParams layoutParams)
        {
            view.LayoutParams = layoutParams;
            ContentViews.Add(view);
        }

        public Resources getResources()
        {
            return new Resources();
        }

        /// <summary>
        /// A finger on the screen: true when the touch listener of a visible view over the game
        /// takes it, so the game beneath does not get it.
        /// </summary>
        public bool DispatchTouch()
        {
            foreach (FrameLayout view in Enumerable.Reverse(ContentViews).OfType<FrameLayout>())
            {
                if (view.Visibility == View.VISIBLE && view.TouchListener != null)
                {
                    AndroidJavaObject taken = view.TouchListener.Invoke("onTouch", new object[] { view, null });
                    if (taken != null && (bool)taken.instance)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    public class Resources
    {
        public DisplayMetrics getDisplayMetrics()
        {
            return new DisplayMetrics();
        }
    }

    public class DisplayMetrics
    {
        /// <summary>
        /// Fixed at 3 in this stub, while an Android device reports its own screen density.
        /// </summary>
        public float density = 3f;
    }

    [JavaClass("com.tkyaji.gziputil.GZipUtil")]
    public static class GZipUtil
    {
        public static byte[] compress(byte[] data)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }

        public static byte[] uncompress(byte[] data)
        {
            using (GZipStream gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                gzip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
