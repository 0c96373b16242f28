// Writes the game's content, fonts aside (those come from ../Content.mgcb), as MonoGame DesktopGL .xnb files:
// placeholder textures and spritesheets naming every sprite the game asks for, silent sounds and music,
// the HUD descriptions and the test level. Usage: ContentGenerator <Content output folder>
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace XtremeJoyride.ContentGenerator
{
    /// <summary>
    /// Main writes every asset in one pass, and every writer ends in writeXnb or writeSong, which
    /// build their paths from _root, so _root has to be set before anything else runs.
    /// </summary>
    public static class Program
    {
        // Where the stand-in TextureAtlas reader lives (stubs/Platform builds the assembly "Platform").
        private const string AtlasReader = "ThirdPartyNinjas.XnaUtility.TextureAtlasReader, Platform";
        /// <summary>
        /// Serves as both the namespace and the assembly name in the reader type strings that
        /// writeHuds and writeLevel build, for example "RenviRenContentData.gxLine,
        /// RenviRenContentData".
        /// </summary>
        private const string ContentData = "RenviRenContentData";

        /// <summary>
        /// The fill colours are ARGB with alpha in the top byte, and all four are opaque; darken
        /// derives each sprite's edge colour from its fill.
        /// </summary>
        private const uint Panel = 0xFFD8E0EC;
        private const uint Button = 0xFFF2D35E;
        private const uint Part = 0xFFF0F0F0;
        private const uint Sand = 0xFFE8C890;

        /// <summary>
        /// Index i here goes with row i of _carSizes, so the two tables must keep the same order
        /// and the same count (19 each).
        /// </summary>
        private static readonly string[] _cars =
        {
            "truck", "rally", "buggy", "stinger", "sunflower", "rugged", "elegant", "cheetah", "bullet", "charger",
            "cruiser", "meadow", "micro", "minibus", "nano", "regal", "storm", "veteran", "lightning"
        };

        // Chassis width and height (the physics outline's box in gxVehicle) and wheel height (gxVehicleIconWidget).
        private static readonly int[,] _carSizes =
        {
            { 128, 39, 30 }, { 118, 39, 19 }, { 111, 39, 21 }, { 128, 37, 22 }, { 151, 55, 33 }, { 139, 44, 25 },
            { 144, 43, 21 }, { 121, 38, 17 }, { 129, 36, 15 }, { 140, 45, 27 }, { 140, 48, 23 }, { 156, 52, 29 },
            { 113, 40, 21 }, { 195, 70, 35 }, { 102, 41, 23 }, { 157, 42, 20 }, { 134, 36, 18 }, { 144, 37, 16 },
            { 159, 36, 14 }
        };

        // 5x7 capitals and digits for the names written on buttons and titles.
        private const string Glyphs =
            "A14,17,17,31,17,17,17 B30,17,17,30,17,17,30 C14,17,16,16,16,17,14 D30,17,17,17,17,17,30 " +
            "E31,16,16,30,16,16,31 F31,16,16,30,16,16,16 G14,17,16,23,17,17,15 H17,17,17,31,17,17,17 " +
            "I14,4,4,4,4,4,14 J7,2,2,2,2,18,12 K17,18,20,24,20,18,17 L16,16,16,16,16,16,31 M17,27,21,21,17,17,17 " +
            "N17,17,25,21,19,17,17 O14,17,17,17,17,17,14 P30,17,17,30,16,16,16 Q14,17,17,17,21,18,13 " +
            "R30,17,17,30,20,18,17 S15,16,16,14,1,1,30 T31,4,4,4,4,4,4 U17,17,17,17,17,17,14 V17,17,17,17,17,10,4 " +
            "W17,17,17,21,21,21,10 X17,17,10,4,10,17,17 Y17,17,10,4,4,4,4 Z31,1,2,4,8,16,31 014,17,19,21,25,17,14 " +
            "14,12,4,4,4,4,14 214,17,1,2,4,8,31 331,2,4,2,1,17,14 42,6,10,18,31,2,2 531,16,30,1,1,17,14 " +
            "66,8,16,30,17,17,14 731,1,2,4,8,8,8 814,17,17,14,17,17,14 914,17,17,15,1,2,12";

        /// <summary>
        /// The output folder from the first argument, which every written path is combined with.
        /// </summary>
        private static string _root;

        public static void Main(string[] args)
        {
            // The argument is required: with none, this indexing throws IndexOutOfRangeException
            // before any file is written.
            _root = args[0];

            // A 4x4 opaque white texture, filled pixel by pixel through Image.Set.
            writeTexture("Graphics/x_null", solid(4, 4, 0xFFFFFFFF));
            // Lines instead of dots; 64 is a multiple of the 16-pixel cell and of the 32-pixel
            // line offset, so both materials tile without a seam.
            writeTexture("FarseerPhysics/Materials/pavement", pattern(64, 0xFFF4F0E8, 0xFFDCD4C4, false));
            writeTexture("FarseerPhysics/Materials/dots", pattern(64, 0xFFFFFFFF, 0xFFD0D0D0, true));

            writeSheets();

            foreach (string name in new[] { "Common/Sounds/button", "Common/Sounds/purchase", "Sounds/cash_fail",
                "Sounds/engine", "Sounds/explosion", "Sounds/whoosh", "Sounds/cash" })
            {
                // 5512 samples at the 22050 Hz Rate is 5512 * 1000 / 22050 = 249 ms of silence.
                writeSound(name, 5512);
            }
            // 22050 samples at Rate is exactly one second.
            writeSound("Sounds/menu_theme", 22050);
            // writeSong runs the external oggenc tool, so that tool must be found on the PATH.
            writeSong("Sounds/game_theme_0", 2);

            writeHuds();
            writeLevel();
        }

        #region Spritesheets

        /// <summary>
        /// One atlas entry: add sets the name, size, style and fill, writeSheet's packing sets X
        /// and Y, and draw uses all of them.
        /// </summary>
        private class Sprite
        {
            public string Name;
            public int W, H, X, Y;
            public char Style;
            public uint Fill;
        }

        /// <summary>
        /// Each list becomes one sheet, and its names are the atlas keys; ui_shop_bg0 and
        /// ui_shop_bg1 are added to both common and shop, so each of those sheets has its own copy.
        /// </summary>
        private static void writeSheets()
        {
            var common = new List<Sprite>();
            foreach (string n in new[] { "startgame", "highscores", "showroom", "morecash" })
            {
                add(common, "button_" + n, 280, 64, 'B', Button);
            }
            foreach (string n in new[] { "facebook", "twitter", "options", "rate", "back" })
            {
                add(common, "button_" + n, 72, 72, 'B', Button);
            }
            foreach (string n in new[] { "pause_quit", "pause_resume", "go_highscores", "go_replay", "start", "upgrade" })
            {
                add(common, "button_" + n, 220, 64, 'B', Button);
            }
            add(common, "button_window_close", 56, 56, 'B', Button);
            add(common, "button_pause", 56, 56, 'B', Button);
            add(common, "button_rotate", 96, 96, 'B', Button);
            add(common, "button_nitro", 96, 96, 'C', Button);
            add(common, "button_go_best", 48, 48, 'C', Button);
            add(common, "ui_button_buy", 96, 48, 'B', Button);
            add(common, "ui_shop_bg0", 560, 200, 'B', Panel);
            add(common, "ui_shop_bg1", 200, 200, 'B', Panel);
            add(common, "ui_star_back", 24, 24, 'B', Part);
            // 'F' draws only the 2-pixel frame and leaves the inside transparent.
            add(common, "ui_star_border", 24, 24, 'F', Part);
            writeSheet("common", common);

            var shop = new List<Sprite>();
            add(shop, "ui_shop_bg0", 560, 200, 'B', Panel);
            add(shop, "ui_shop_bg1", 200, 200, 'B', Panel);
            add(shop, "ui_shop_bg4", 500, 80, 'B', Panel);
            add(shop, "ui_garage_bg", 400, 260, 'B', Panel);
            foreach (string n in new[] { "buynow", "unlock", "ownit", "customize" })
            {
                add(shop, "button_" + n, 140, 56, 'B', Button);
            }
            add(shop, "button_colorslider", 460, 62, 'B', Button);
            add(shop, "button_toneslider", 460, 62, 'B', Button);
            add(shop, "icon_background", 160, 160, 'B', Panel);
            add(shop, "icon_frame", 160, 160, 'F', Part);
            add(shop, "icon_locked", 48, 48, 'B', 0xFF909090);
            add(shop, "icon_rim", 120, 120, 'B', Panel);
            add(shop, "icon_rim_gloss", 120, 120, 'F', Part);
            add(shop, "icon_rim_lock", 48, 48, 'B', 0xFF909090);
            add(shop, "shop_decal_0", 160, 120, 'B', Panel);
            add(shop, "shop_decal_1", 160, 120, 'F', Part);
            add(shop, "shop_decal_locked", 48, 48, 'B', 0xFF909090);
            foreach (string n in new[] { "engine", "nitro", "health" })
            {
                add(shop, "icon_upgrade_" + n, 160, 160, 'B', Panel);
            }
            writeSheet("shop", shop);

            var objects = new List<Sprite>();
            for (int i = 0; i < _cars.Length; i++)
            {
                // The wheel sprite's side is 24 plus half the wheel height. For truck that is 24 +
                // 30 / 2 = 39 pixels; for lightning it is 24 + 14 / 2 = 31.
                int w = _carSizes[i, 0], h = _carSizes[i, 1], wheel = 24 + _carSizes[i, 2] / 2;
                add(objects, "obj_car_" + _cars[i], w, h, 'B', Part);
                for (int d = 0; d < 4; d++)
                {
                    // Four stripe decals per car, each the size of the chassis sprite.
                    add(objects, "decal_" + _cars[i] + "_" + d, w, h, 'S', Part);
                }
                add(objects, "obj_wheel_" + _cars[i], wheel, wheel, 'C', Part);
            }
            add(objects, "obj_wheel_base", 32, 32, 'C', Part);
            add(objects, "hi_obj_wheel_base", 64, 64, 'C', Part);
            // Six packs of four rims, each at 32 pixels and again at 64 under the hi_ prefix.
            for (int p = 0; p < 6; p++)
            {
                for (int r = 0; r < 4; r++)
                {
                    add(objects, "rim_pack_" + p + "_" + r, 32, 32, 'W', Part);
                    add(objects, "hi_rim_pack_" + p + "_" + r, 64, 64, 'W', Part);
                }
            }
            add(objects, "obj_smoke", 16, 16, 'C', Part);
            add(objects, "ui_health", 32, 32, 'C', 0xFFE05050);
            writeSheet("objects", objects);

            var other = new List<Sprite>();
            add(other, "misc_highscore_row", 760, 48, 'B', Panel);
            add(other, "misc_metro_widget", 240, 140, 'B', Panel);
            add(other, "misc_upgrade", 400, 80, 'B', Panel);
            add(other, "misc_upgrade_text_0", 600, 60, 'B', Panel);
            add(other, "misc_upgrade_text_1", 600, 60, 'B', Panel);
            add(other, "misc_upgrade_text_4", 300, 64, 'B', Button);
            add(other, "misc_lost_title", 400, 80, 'B', Panel);
            add(other, "misc_lost_msg", 600, 160, 'B', Panel);
            add(other, "misc_loading", 200, 40, 'B', Panel);
            add(other, "misc_gift_title", 400, 80, 'B', Panel);
            add(other, "misc_gift_cash", 300, 100, 'B', Panel);
            foreach (string n in new[] { "gift", "mainmenu", "showroom" })
            {
                add(other, "button_" + n, 220, 64, 'B', Button);
            }
            writeSheet("other", other);

            var huds = new List<Sprite>();
            add(huds, "ui_hud_base", 420, 50, 'B', Panel);
            // Index i of hudWidths, hudHeights and auxSizes all belong to ui_hud_i; auxSizes holds
            // width and height, so HUD 4's aux needle is a 6x20 upright bar.
            int[] hudWidths = { 320, 320, 320, 320, 340, 300 }, hudHeights = { 110, 110, 120, 110, 90, 150 };
            int[,] auxSizes = { { 28, 4 }, { 28, 4 }, { 24, 6 }, { 28, 4 }, { 6, 20 }, { 24, 6 } };
            for (int i = 0; i < 6; i++)
            {
                add(huds, "ui_hud_" + i, hudWidths[i], hudHeights[i], 'B', Panel);
                add(huds, "ui_needle_aux_" + i, auxSizes[i, 0], auxSizes[i, 1], 'N', Part);
                // Only HUDs 0 to 4 get a speed needle sprite.
                if (i < 5)
                {
                    add(huds, "ui_needle_speed_" + i, 44, 6, 'N', Part);
                }
            }
            for (int i = 0; i < 18; i++)
            {
                add(huds, "ui_needle_" + i, 36, 4, 'N', Part);
            }
            add(huds, "ui_hud_nitro_full", 40, 80, 'B', Part);
            add(huds, "ui_hud_nitro_empty", 40, 80, 'F', Part);
            add(huds, "ui_hud_cheetah_needle", 30, 4, 'N', Part);
            add(huds, "ui_hud_cheetah_gauge", 20, 4, 'N', Part);
            add(huds, "misc_gameover", 400, 80, 'B', Panel);
            add(huds, "misc_paused", 300, 80, 'B', Panel);
            writeSheet("huds", huds);

            var desert = new List<Sprite>();
            for (int i = 0; i < 5; i++)
            {
                // Each hill is 20 wider and 10 taller than the last, from 480x150 for desert_0 to
                // 560x190 for desert_4.
                add(desert, "desert_" + i, 480 + 20 * i, 150 + 10 * i, 'H', Sand);
            }
            writeSheet("desert", desert);

            var background = new List<Sprite>();
            add(background, "ui_sun", 160, 160, 'C', 0xFFFFE080);
            // Alpha 0x40 makes the ray translucent; Image.Set premultiplies it.
            add(background, "ui_sunray", 520, 60, 'R', 0x40FFFFFF);
            writeSheet("background", background);

            var flags = new List<Sprite>();
            add(flags, "default", 40, 26, 'B', Panel);
            writeSheet("flags", flags);
        }

        private static void add(List<Sprite> sheet, string name, int w, int h, char style, uint fill)
        {
            sheet.Add(new Sprite { Name = name, W = w, H = h, Style = style, Fill = fill });
        }

        // Packs the sprites in shelves (tallest first), draws them and writes SSXML/sst_<name> and its atlas ss_<name>.
        private static void writeSheet(string name, List<Sprite> sprites)
        {
            // Sorting works on a copy, so drawing and the atlas keep the listed order. The Sprite
            // objects are shared, though, so the X and Y set here reach both.
            var sorted = new List<Sprite>(sprites);
            // Tallest first, so each shelf's height is set by its first sprite. List.Sort is not
            // stable, so sprites of equal height may come out in any order; the atlas records
            // wherever they land.
            sorted.Sort((a, b) => b.H.CompareTo(a.H));
            // The width is fixed at 1024; only the height grows, one shelf at a time.
            int width = 1024, x = 0, y = 0, shelf = 0;
            foreach (Sprite s in sorted)
            {
                // Each sprite takes its size plus a 1-pixel gap on every side. A 560-wide sprite
                // at x = 0 sits at X = 1 and moves x to 562. When the next one would pass 1024, a
                // new shelf starts below the tallest of the row. A sprite wider than 1022 never
                // fits.
                if (x + s.W + 2 > width)
                {
                    x = 0;
                    y += shelf;
                    shelf = 0;
                }
                s.X = x + 1;
                s.Y = y + 1;
                x += s.W + 2;
                shelf = Math.Max(shelf, s.H + 2);
            }

            // y + shelf counts the last, unfinished shelf as well.
            var image = new Image(width, y + shelf);
            foreach (Sprite s in sprites)
            {
                draw(image, s);
            }
            // The texture and the atlas share a name suffix, so each sst_ image has its ss_ map.
            writeTexture("SSXML/sst_" + name, image);

            writeXnb("SSXML/ss_" + name, new[] { AtlasReader }, w =>
            {
                // The count as Int32, then per sprite the name as a length-prefixed string and X,
                // Y, W, H as Int32.
                w.Write(sprites.Count);
                foreach (Sprite s in sprites)
                {
                    w.Write(s.Name);
                    w.Write(s.X);
                    w.Write(s.Y);
                    w.Write(s.W);
                    w.Write(s.H);
                }
            });
        }

        // Blank art: a light fill with a darker edge, in the shape the sprite plays (box, outline, disc, wheel with
        // spokes, hill, sun ray, decal stripe or needle); buttons and titles carry their name.
        private static void draw(Image image, Sprite s)
        {
            uint edge = darken(s.Fill);
            // rx and ry are the half sizes; dx and dy below measure from the pixel's centre, which
            // is why 0.5 is added.
            float rx = s.W / 2f, ry = s.H / 2f;
            for (int j = 0; j < s.H; j++)
            {
                for (int i = 0; i < s.W; i++)
                {
                    // A 2-pixel frame on each side.
                    bool border = i < 2 || j < 2 || i >= s.W - 2 || j >= s.H - 2;
                    float dx = i + 0.5f - rx, dy = j + 0.5f - ry, r = (float)Math.Sqrt(dx * dx + dy * dy);
                    // 0 is fully transparent, and a style letter with no case stays transparent.
                    uint c = 0;
                    switch (s.Style)
                    {
                        case 'B':
                            c = border ? edge : s.Fill;
                            break;
                        case 'F':
                            c = border ? edge : 0;
                            break;
                        case 'C':
                            // A disc whose radius is half the width, with its outer 2 pixels in
                            // the edge colour; every 'C' sprite is square, so the disc touches all
                            // four sides.
                            c = r > rx ? 0 : r > rx - 2 ? edge : s.Fill;
                            break;
                        case 'W':
                            // A 3-pixel ring plus a cross of two 3-pixel-wide spokes, both in the
                            // fill colour; everything else is transparent.
                            c = r > rx ? 0 : r > rx - 3 || (r < rx - 2 && (Math.Abs(dx) < 1.5f || Math.Abs(dy) < 1.5f)) ? s.Fill : 0;
                            break;
                        case 'H':
                            // top follows a sine arch: in the middle column the sine is about 1,
                            // so top is about 0 and the hill fills the whole height. Near the ends
                            // the sine is about 0, so top is about H and the column stays almost
                            // empty. A 2-pixel edge caps the hill.
                            float top = s.H * (1f - (float)Math.Sin(Math.PI * (i + 0.5f) / s.W));
                            c = j < top ? 0 : j < top + 2 ? edge : s.Fill;
                            break;
                        case 'R':
                            // A wedge whose allowed half-height grows from 0 at the left to ry at
                            // the right; for the 520x60 ray, the column at i = 260 fills where
                            // |dy| < 15.
                            c = Math.Abs(dy) < ry * i / s.W ? s.Fill : 0;
                            break;
                        case 'S':
                            // A centred horizontal stripe one third of the height tall.
                            c = Math.Abs(dy) < s.H / 6f ? s.Fill : 0;
                            break;
                        case 'N':
                            // Needles are solid fill with no edge.
                            c = s.Fill;
                            break;
                    }
                    image.Set(s.X + i, s.Y + j, c);
                }
            }
            // The text is the name after its first underscore, in capitals: button_pause_quit
            // reads PAUSE_QUIT. The underscore has no glyph, so it leaves a blank cell.
            if (s.Name.StartsWith("button_") || s.Name.StartsWith("misc_"))
            {
                label(image, s, s.Name.Substring(s.Name.IndexOf('_') + 1).ToUpperInvariant(), edge);
            }
        }

        private static void label(Image image, Sprite s, string text, uint color)
        {
            // Each character takes 6 columns (5 plus a gap) by 7 rows, times scale, with a 4-pixel
            // margin across and 3 pixels down; scale is capped at 3. For button_startgame (280x64,
            // 9 letters): (272 / 54 = 5, 58 / 7 = 8) gives scale 3.
            int scale = Math.Min(3, Math.Min((s.W - 8) / (6 * text.Length), (s.H - 6) / 7));
            // Text too long for scale 1 gets no label; button_window_close (56 wide, 12
            // characters) gives 48 / 72 = 0.
            if (scale < 1)
            {
                return;
            }
            // Centred, with the trailing gap left out of the width. STARTGAME is (54 - 1) * 3 =
            // 159 wide, so x0 = X + 60 and y0 = Y + (64 - 21) / 2 = Y + 21.
            int x0 = s.X + (s.W - (6 * text.Length - 1) * scale) / 2, y0 = s.Y + (s.H - 7 * scale) / 2;
            for (int n = 0; n < text.Length; n++)
            {
                // Each Glyphs entry is a character followed directly by seven comma-separated row
                // values, and the first entry starting with that character is used. A character
                // with no entry still uses up its cell.
                string glyph = Array.Find(Glyphs.Split(' '), g => g[0] == text[n]);
                if (glyph == null)
                {
                    continue;
                }
                string[] rows = glyph.Substring(1).Split(',');
                for (int row = 0; row < 7; row++)
                {
                    int bits = int.Parse(rows[row]);
                    for (int col = 0; col < 5; col++)
                    {
                        // 16 >> col maps bit 4 to the leftmost column and bit 0 to the fifth.
                        if ((bits & (16 >> col)) == 0)
                        {
                            continue;
                        }
                        // Each lit bit becomes a scale-by-scale block, with k % scale across and k
                        // / scale down.
                        for (int k = 0; k < scale * scale; k++)
                        {
                            image.Set(x0 + (n * 6 + col) * scale + k % scale, y0 + row * scale + k / scale, color);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each colour channel drops to 2/5 by integer division and alpha becomes opaque. Button
        /// 0xFFF2D35E gives 242→96, 211→84, 94→37, that is 0xFF605425.
        /// </summary>
        private static uint darken(uint argb)
        {
            uint r = (argb >> 16) & 0xFF, g = (argb >> 8) & 0xFF, b = argb & 0xFF;
            return 0xFF000000 | ((r * 2 / 5) << 16) | ((g * 2 / 5) << 8) | (b * 2 / 5);
        }

        #endregion

        #region Textures

        // RGBA pixels, alpha premultiplied as MonoGame's content pipeline leaves them.
        private class Image
        {
            public readonly int Width, Height;
            /// <summary>
            /// Four bytes per pixel, row by row, in R, G, B, A order.
            /// </summary>
            public readonly byte[] Pixels;

            public Image(int width, int height)
            {
                Width = width;
                Height = height;
                Pixels = new byte[width * height * 4];
            }

            public void Set(int x, int y, uint argb)
            {
                // There is no check on x beyond the array's own bounds, so callers must keep x
                // below Width or the pixel lands in the next row.
                int i = (y * Width + x) * 4;
                uint a = argb >> 24;
                // Premultiplied: each channel is scaled by a / 255. The ray's 0x40FFFFFF stores
                // 64, 64, 64, 64, and argb 0 stores four zero bytes.
                Pixels[i] = (byte)(((argb >> 16) & 0xFF) * a / 255);
                Pixels[i + 1] = (byte)(((argb >> 8) & 0xFF) * a / 255);
                Pixels[i + 2] = (byte)((argb & 0xFF) * a / 255);
                Pixels[i + 3] = (byte)a;
            }
        }

        private static Image solid(int w, int h, uint argb)
        {
            var image = new Image(w, h);
            for (int i = 0; i < w * h; i++)
            {
                image.Set(i % w, i / w, argb);
            }
            return image;
        }

        // A tiling material: a light ground with a faint grid of dots or of lines.
        private static Image pattern(int size, uint ground, uint mark, bool dots)
        {
            var image = solid(size, size, ground);
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    int dx = x % 16 - 8, dy = y % 16 - 8;
                    // Dots: dx² + dy² < 10 gives a disc about 3 pixels across the centre of each
                    // 16-pixel cell. Lines: every 16th row, plus uprights where x ≡ 8 * (y / 16)
                    // mod 32, so each 16-row band's uprights sit 8 pixels right of the band above,
                    // like bricks.
                    if (dots ? dx * dx + dy * dy < 10 : y % 16 == 0 || (x + y / 16 * 8) % 32 == 0)
                    {
                        image.Set(x, y, mark);
                    }
                }
            }
            return image;
        }

        /// <summary>
        /// Writes one Color-format level whose bytes are Image's premultiplied RGBA as they stand.
        /// </summary>
        private static void writeTexture(string name, Image image)
        {
            writeXnb(name, new[] { "Microsoft.Xna.Framework.Content.Texture2DReader" }, w =>
            {
                w.Write(0);               // SurfaceFormat.Color
                w.Write(image.Width);
                w.Write(image.Height);
                w.Write(1);               // mip levels
                w.Write(image.Pixels.Length);
                w.Write(image.Pixels);
            });
        }

        #endregion

        #region Audio

        /// <summary>
        /// One sample rate shared by the sounds, the wave header and the song.
        /// </summary>
        private const int Rate = 22050;

        // Silence as 16-bit mono PCM.
        private static void writeSound(string name, int samples)
        {
            writeXnb(name, new[] { "Microsoft.Xna.Framework.Content.SoundEffectReader" }, w =>
            {
                // The size of the format block that writeWaveFormat writes: 2 + 2 + 4 + 4 + 2 + 2
                // + 2 = 18 bytes.
                w.Write(18);
                writeWaveFormat(w);
                // The data size in bytes, two per 16-bit sample.
                w.Write(samples * 2);
                w.Write(new byte[samples * 2]);
                w.Write(0);                           // loop start
                w.Write(samples);                     // loop length
                w.Write(samples * 1000 / Rate);       // duration (ms)
            });
        }

        /// <summary>
        /// The WAVEFORMATEX fields: for 16-bit mono the byte rate is Rate * 2 = 44100 per second,
        /// and the closing 0 is the extra-data size.
        /// </summary>
        private static void writeWaveFormat(BinaryWriter w)
        {
            w.Write((short)1);          // PCM
            w.Write((short)1);          // mono
            w.Write(Rate);
            w.Write(Rate * 2);
            w.Write((short)2);          // block align
            w.Write((short)16);         // bits per sample
            w.Write((short)0);
        }

        // A Song's .xnb names the Ogg Vorbis file beside it, which DesktopGL streams; oggenc
        // (Debian vorbis-tools) makes it from a silent wave file.
        private static void writeSong(string name, int seconds)
        {
            // The .wav is only a temporary input; the .ogg is written next to where the .xnb goes.
            string path = Path.Combine(_root, name);
            string wav = path + ".wav";
            using (var w = new BinaryWriter(File.Create(wav)))
            {
                // Two seconds gives 22050 * 2 * 2 = 88200 bytes.
                int bytes = Rate * 2 * seconds;
                w.Write("RIFF".ToCharArray());
                // The RIFF size counts everything after this field: 4 for WAVE, 8 + 18 for the fmt
                // chunk and 8 for the data header, so 38 + bytes.
                w.Write(38 + bytes);
                w.Write("WAVEfmt ".ToCharArray());
                w.Write(18);
                writeWaveFormat(w);
                w.Write("data".ToCharArray());
                w.Write(bytes);
                w.Write(new byte[bytes]);
            }
            // -Q silences oggenc's progress and -o names the output. If oggenc fails, the
            // exception skips the Delete below and the .wav stays in place.
            using (Process oggenc = Process.Start(new ProcessStartInfo("oggenc", "-Q -o \"" + path + ".ogg\" \"" + wav + "\"")))
            {
                oggenc.WaitForExit();
                if (oggenc.ExitCode != 0)
                {
                    throw new InvalidOperationException("oggenc failed on " + wav);
                }
            }
            File.Delete(wav);

            // The Song refers to a second object, its duration, so the Int32 reader must be listed
            // too.
            writeXnb(name, new[] { "Microsoft.Xna.Framework.Content.SongReader", "Microsoft.Xna.Framework.Content.Int32Reader" }, w =>
            {
                w.Write(Path.GetFileName(name) + ".ogg");
                // An object's type id is its reader's index plus one (0 meaning null), so 2
                // selects Int32Reader.
                w.Write7BitEncodedInt(2);
                w.Write(seconds * 1000);
            });
        }

        #endregion

        #region Data

        // HUD centre and needle positions on the 800x480 screen (gxController.Create, gxControllerType0-5): hud_0, 1
        // and 3 turn their nitro and gas needles on small dials either side, hud_2 slides them up 99 px bars, hud_4
        // is placed where it is written and slides them right along 117 px rows, hud_5 stacks its speed bars upwards.
        private static void writeHuds()
        {
            // Eight numbers per HUD, read as four x,y pairs in the order noted where they are
            // written. For hud_0 the sprite sits at (400,420), the speed needle at (400,428), the
            // gas needle at (510,432) and the nitro needle at (290,432).
            float[,] huds =
            {
                { 400, 420, 400, 428, 510, 432, 290, 432 },
                { 400, 420, 400, 428, 500, 435, 300, 435 },
                { 400, 415, 400, 425, 530, 465, 270, 465 },
                { 400, 420, 340, 435, 530, 430, 270, 430 },
                { 400, 430, 300, 430, 360, 445, 360, 415 },
                { 400, 405, 400, 465, 470, 465, 330, 465 }
            };
            for (int i = 0; i < 6; i++)
            {
                // writeXnb runs the lambda before the loop moves on, so hud always equals the
                // current i.
                int hud = i;
                writeXnb("HUDs/800/hud_" + i, new[] { ContentData + ".gxHudDescriptionReader, " + ContentData }, w =>
                {
                    for (int k = 0; k < 8; k++)
                    {
                        w.Write(huds[hud, k]);  // HudSpritePosition, SpeedNeedlePosition, GasNeedlePosition, NitroNeedlePosition
                    }
                });
            }
        }

        // Levels/test_0: rolling ground 1000 level units long (x10 on screen) between two walls, drawn as one land
        // platform and driven on as one land physics edge; the start is in screen pixels, as gxLevelMode reads it.
        private static void writeLevel()
        {
            var ground = new List<float[]>();
            ground.Add(new float[] { 0, 0 });
            // (0,0) and (1000,0) close the ground at both ends, so the first and last edges are
            // the two walls: 51 ground points plus 2 gives 53 points.
            for (int x = 0; x <= 1000; x += 20)
            {
                // Flat at 40 up to x = 100, then a sine of period 250 and amplitude 6 that stays
                // between 34 and 46; at x = 160 it is 40 - 6 sin(1.508) ≈ 34.0.
                ground.Add(new float[] { x, x <= 100 ? 40 : 40 - 6 * (float)Math.Sin(2 * Math.PI * (x - 100) / 250) });
            }
            ground.Add(new float[] { 1000, 0 });

            string list = "Microsoft.Xna.Framework.Content.ListReader`1[[" + ContentData + ".{0}, " + ContentData + "]]";
            // The order matters: each type id written below is a 1-based index into this array. 2
            // is the gxPolygon list, 3 gxPolygonContentReader, 4 the gxLine list, 6 the gxTriangle
            // list, 9 the gxPath list and 10 gxPathReader.
            string[] readers =
            {
                ContentData + ".gxLevelDescriptionReader, " + ContentData,
                string.Format(list, "gxPolygon"),
                ContentData + ".gxPolygonContentReader, " + ContentData,
                string.Format(list, "gxLine"),
                "Microsoft.Xna.Framework.Content.ReflectiveReader`1[[" + ContentData + ".gxLine, " + ContentData + "]]",
                string.Format(list, "gxTriangle"),
                "Microsoft.Xna.Framework.Content.ReflectiveReader`1[[" + ContentData + ".gxTriangle, " + ContentData + "]]",
                "Microsoft.Xna.Framework.Content.Vector2Reader",
                string.Format(list, "gxPath"),
                ContentData + ".gxPathReader, " + ContentData
            };
            writeXnb("Levels/test_0", readers, w =>
            {
                // Each empty list is its type id followed by a count of 0.
                w.Write7BitEncodedInt(2);       // ObjectPolygons: none
                w.Write(0);
                w.Write7BitEncodedInt(2);       // LandPlatforms
                w.Write(1);
                // The one polygon: its reader id, then its outline edges, then its fill triangles.
                w.Write7BitEncodedInt(3);
                writeEdges(w, ground);
                w.Write7BitEncodedInt(6);
                // Two triangles per ground segment, leaving out the two walls. That is 53 - 3 = 50
                // segments, or 100 triangles, each reaching down to the boundary's bottom at y =
                // 70.
                w.Write((ground.Count - 3) * 2);
                for (int i = 1; i < ground.Count - 2; i++)
                {
                    float x0 = ground[i][0], y0 = ground[i][1], x1 = ground[i + 1][0], y1 = ground[i + 1][1];
                    foreach (float v in new[] { x0, y0, x1, y1, x1, 70f, x0, y0, x1, 70f, x0, 70f })
                    {
                        w.Write(v);
                    }
                }
                w.Write(new byte[] { 205, 170, 110, 255 });     // fill
                w.Write(new byte[] { 90, 60, 30, 255 });        // stroke
                w.Write(2f);
                w.Write7BitEncodedInt(2);       // GreenPlatforms: none
                w.Write(0);
                w.Write7BitEncodedInt(2);       // SandPlatforms: none
                w.Write(0);
                // The physics edge repeats the same 52 ground edges, so what is driven on matches
                // what is drawn.
                w.Write7BitEncodedInt(9);       // LandPhysicsEdges
                w.Write(1);
                w.Write7BitEncodedInt(10);
                writeEdges(w, ground);
                w.Write(new byte[] { 90, 60, 30, 255 });
                w.Write(1f);
                w.Write7BitEncodedInt(9);       // GreenPhysicsEdges: none
                w.Write(0);
                w.Write7BitEncodedInt(9);       // SandPhysicsEdges: none
                w.Write(0);
                w.Write("pavement");            // LandTextureName
                w.Write("test_0");              // LevelFileName
                // The boundary spans (0,0) to (1000,70) in level units. The start at (150,370) is
                // 30 px from the flat ground line at 40 × 10 = 400, and the finish at x 9800 is
                // level x 980, one 20-unit step before the right wall.
                foreach (float v in new[] { 0f, 0f, 1000f, 70f, 150f, 370f, 9800f, 400f })
                {
                    w.Write(v);                 // LevelBoundary, StartPosition, FinishPosition
                }
            });
        }

        /// <summary>
        /// The gxLine list id, then one line per pair of neighbouring points with both endpoints;
        /// 53 points give 52 lines.
        /// </summary>
        private static void writeEdges(BinaryWriter w, List<float[]> points)
        {
            w.Write7BitEncodedInt(4);
            w.Write(points.Count - 1);
            for (int i = 0; i < points.Count - 1; i++)
            {
                w.Write(points[i][0]);
                w.Write(points[i][1]);
                w.Write(points[i + 1][0]);
                w.Write(points[i + 1][1]);
            }
        }

        #endregion

        // An uncompressed DesktopGL .xnb: header, the type readers, no shared resources, then the asset read by
        // the first reader.
        private static void writeXnb(string name, string[] readers, Action<BinaryWriter> asset)
        {
            string path = Path.Combine(_root, name + ".xnb");
            // Creates any missing folders, as names such as SSXML/sst_common include subfolders.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var w = new BinaryWriter(File.Create(path)))
            {
                // XNB magic with platform d, format version 5 and flags 0 (uncompressed). The file
                // size is written as 0 here and overwritten at the end, once the length is known.
                w.Write("XNBd".ToCharArray());
                w.Write((byte)5);
                w.Write((byte)0);
                w.Write(0);
                w.Write7BitEncodedInt(readers.Length);
                foreach (string reader in readers)
                {
                    w.Write(reader);
                    // Each reader's name is followed by its version, 0.
                    w.Write(0);
                }
                // No shared resources, then reader id 1 for the primary asset, so the asset must
                // be written in the form the first reader reads.
                w.Write7BitEncodedInt(0);
                w.Write7BitEncodedInt(1);
                asset(w);
                // The size field comes after the 4 magic bytes, the version byte and the flags
                // byte, at offset 6.
                w.Seek(6, SeekOrigin.Begin);
                w.Write((int)w.BaseStream.Length);
            }
        }
    }
}
