/*
 * Holds the app's global configuration as static fields: the server connection, layout sizes,
 * colors, and every skin bitmap the panels draw. The static constructor runs before any field is
 * first read. It loads one embedded sprite sheet and cuts it into tiles, so controls can use the
 * bitmaps directly in their own constructors. readFromFile overlays host, port, password, list
 * item height and album art size with values from ConfigurationManager, and saveToFile asks
 * ConfigurationManager to persist its store.
 */
using System;
using System.Drawing;
using System.Reflection;
using FreshLogicStudios.Atlas.Mobile.PocketPC;

namespace ppcmpdc
{
    static class Settings
    {
        /// <summary>
        /// These are the connection defaults, which readFromFile replaces when the configuration
        /// holds values.
        /// </summary>
        public static string host = "192.168.2.103";
        public static int port = 6600;
        public static string password = "";

        /// <summary>
        /// This field holds the full sprite sheet only while the static constructor is cutting
        /// tiles, and is null afterward.
        /// </summary>
        static Bitmap skin;
        /// <summary>
        /// Images come in pairs: each name ending in P is cut from the same column as its partner,
        /// 40 pixels lower in the sheet.
        /// </summary>
        public static Bitmap backBmp = null;
        public static Bitmap backBmpP = null;
        public static Bitmap addBmp = null;
        public static Bitmap addBmpP = null;
        public static Bitmap addallBmp = null;
        public static Bitmap addallBmpP = null;
        public static Bitmap searchBmp = null;
        public static Bitmap searchBmpP = null;
        public static Bitmap homeBmp = null;
        public static Bitmap homeBmpP = null;
        public static Bitmap browseBmp = null;
        public static Bitmap browseBmpP = null;
        public static Bitmap upBmp = null;
        public static Bitmap upBmpP = null;
        public static Bitmap downBmp = null;
        public static Bitmap downBmpP = null;
        public static Bitmap removeBmp = null;
        public static Bitmap removeBmpP = null;
        public static Bitmap clearBmp = null;
        public static Bitmap clearBmpP = null;
        public static Bitmap plsBmp = null;
        public static Bitmap plsBmpP = null;
        public static Bitmap prevBmp = null;
        public static Bitmap prevBmpP = null;
        public static Bitmap stopBmp = null;
        public static Bitmap stopBmpP = null;
        public static Bitmap playBmp = null;
        public static Bitmap playBmpP = null;
        public static Bitmap nextBmp = null;
        public static Bitmap nextBmpP = null;
        public static Bitmap xBmp = null;
        public static Bitmap xBmpP = null;
        public static Bitmap repeatBmp = null;
        public static Bitmap repeatBmpP = null;
        public static Bitmap repeatABmp = null;
        public static Bitmap repeatABmpP = null;
        public static Bitmap randomBmp = null;
        public static Bitmap randomBmpP = null;
        public static Bitmap randomABmp = null;
        public static Bitmap randomABmpP = null;
        public static Bitmap albumartFrameBmp = null;
        public static Bitmap topEmptySpaceBmp = null;
        public static Bitmap bottomEmptySpaceBmp = null;

        // sizes etc...
        public static int list_itemheight = 40;
        /// <summary>
        /// These are pixel sizes the panels read for layout. Of these, readFromFile can override
        /// only list_itemheight and the album art width and height.
        /// </summary>
        public static int browser_infopanel_height = 40;
        public static int browser_buttonpanel_height = 40;
        public static int playlist_toppanel_height = 40;
        public static int playlist_buttonpanel_height = 40;
        public static int player_buttonpanel_height = 40;
        public static int player_albumart_width = 130;
        public static int player_albumart_height = 130;
        public static int player_spacing = 10;
        public static int player_songinfo_height = 60;
        public static int player_topbar_height = 40;

        // colors
        public static Color player_textcolor = Color.White;
        /// <summary>
        /// The colors are fixed; readFromFile changes none of them.
        /// </summary>
        public static Color list_default_bgcolor = Color.Black;
        public static Color list_bgcolor_top = Color.Black;
        public static Color list_bgcolor_bottom = Color.DarkGray;
        public static Color list_forecolor = Color.White;
        public static Color list_selected_bgcolor = Color.FromArgb(0, 77, 153);
        public static Color list_selected_forecolor = Color.White;
        public static Color list_pointercolor = Color.Red;
        public static Color browser_info_forecolor = Color.Black;
        public static Color playlist_title_forecolor = Color.Black;

        static Settings()
        {
            // skin
            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            // An embedded resource's name is the default namespace, then the folder path, then the
            // file name, so renaming or moving skin.png in the project changes this string.
            System.IO.Stream skinFile = thisExe.GetManifestResourceStream("ppcmpdc.embedded_resources.skin.png");
            skin = new Bitmap(skinFile);
            // The browse and playlist buttons are 48-by-40 tiles in the top rows, running from x =
            // 0 in steps of 48, with each tile at y = 0 and its partner at y = 40. For example,
            // clear is the tenth tile, at x = 9 × 48 = 432.
            backBmp = ImageUtils.crop(skin, 0, 0, 48, 40);
            backBmpP = ImageUtils.crop(skin, 0, 40, 48, 40);
            addBmp = ImageUtils.crop(skin, 48, 0, 48, 40);
            addBmpP = ImageUtils.crop(skin, 48, 40, 48, 40);
            addallBmp = ImageUtils.crop(skin, 96, 0, 48, 40);
            addallBmpP = ImageUtils.crop(skin, 96, 40, 48, 40);
            searchBmp = ImageUtils.crop(skin, 144, 0, 48, 40);
            searchBmpP = ImageUtils.crop(skin, 144, 40, 48, 40);
            homeBmp = ImageUtils.crop(skin, 192, 0, 48, 40);
            homeBmpP = ImageUtils.crop(skin, 192, 40, 48, 40);
            browseBmp = ImageUtils.crop(skin, 240, 0, 48, 40);
            browseBmpP = ImageUtils.crop(skin, 240, 40, 48, 40);
            upBmp = ImageUtils.crop(skin, 288, 0, 48, 40);
            upBmpP = ImageUtils.crop(skin, 288, 40, 48, 40);
            downBmp = ImageUtils.crop(skin, 336, 0, 48, 40);
            downBmpP = ImageUtils.crop(skin, 336, 40, 48, 40);
            removeBmp = ImageUtils.crop(skin, 384, 0, 48, 40);
            removeBmpP = ImageUtils.crop(skin, 384, 40, 48, 40);
            clearBmp = ImageUtils.crop(skin, 432, 0, 48, 40);
            clearBmpP = ImageUtils.crop(skin, 432, 40, 48, 40);
            // The pls pair reuses the home images instead of cutting a new tile, so both names
            // refer to the same Bitmap objects.
            plsBmp = homeBmp;
            plsBmpP = homeBmpP;
            // The player-button pairs sit at y = 80 and y = 120 and start one tile in, at x = 48,
            // running through x = 432.
            prevBmp = ImageUtils.crop(skin, 48, 80, 48, 40);
            prevBmpP = ImageUtils.crop(skin, 48, 120, 48, 40);
            stopBmp = ImageUtils.crop(skin, 96, 80, 48, 40);
            stopBmpP = ImageUtils.crop(skin, 96, 120, 48, 40);
            playBmp = ImageUtils.crop(skin, 144, 80, 48, 40);
            playBmpP = ImageUtils.crop(skin, 144, 120, 48, 40);
            nextBmp = ImageUtils.crop(skin, 192, 80, 48, 40);
            nextBmpP = ImageUtils.crop(skin, 192, 120, 48, 40);
            xBmp = ImageUtils.crop(skin, 240, 80, 48, 40);
            xBmpP = ImageUtils.crop(skin, 240, 120, 48, 40);
            repeatBmp = ImageUtils.crop(skin, 288, 80, 48, 40);
            repeatBmpP = ImageUtils.crop(skin, 288, 120, 48, 40);
            repeatABmp = ImageUtils.crop(skin, 336, 80, 48, 40);
            repeatABmpP = ImageUtils.crop(skin, 336, 120, 48, 40);
            randomBmp = ImageUtils.crop(skin, 384, 80, 48, 40);
            randomBmpP = ImageUtils.crop(skin, 384, 120, 48, 40);
            randomABmp = ImageUtils.crop(skin, 432, 80, 48, 40);
            randomABmpP = ImageUtils.crop(skin, 432, 120, 48, 40);
            // Below the button rows, at y = 160, sit a 130-by-130 frame and, directly after it at
            // x = 130 and x = 178, two 48-by-40 background tiles.
            albumartFrameBmp = ImageUtils.crop(skin, 0, 160, 130, 130);
            topEmptySpaceBmp = ImageUtils.crop(skin, 130, 160, 48, 40);
            bottomEmptySpaceBmp = ImageUtils.crop(skin, 178, 160, 48, 40);
            // The sheet is released only after every tile has been cut, and the field is nulled so
            // nothing reads the disposed bitmap.
            skin.Dispose();
            skin = null;
        }

        public static void readFromFile()
        {
            // Each get returns the stored value for the key or the given default, and host and
            // password fall back to their current values.
            host = ConfigurationManager.get("host", host);
            // If parsing fails, the exception is swallowed and port keeps its prior value. An
            // absent key falls back to the literal "6600", not to the current port.
            try { port = Int32.Parse(ConfigurationManager.get("port", "6600")); }
            catch (Exception) { }
            password = ConfigurationManager.get("password", password);

            try { list_itemheight = Int32.Parse(ConfigurationManager.get("list_itemheight", "40")); }
            catch (Exception) { }

            try
            {
                // Both sizes share one try, so if the width parses and the height does not, the
                // new width is kept alongside the old height.
                player_albumart_width = Int32.Parse(ConfigurationManager.get("player_albumart_width", "130"));
                player_albumart_height = Int32.Parse(ConfigurationManager.get("player_albumart_height", "130"));
            }
            catch (Exception) { }
        }

        public static void saveToFile()
        {
            ConfigurationManager.Save();
        }
    }
}
