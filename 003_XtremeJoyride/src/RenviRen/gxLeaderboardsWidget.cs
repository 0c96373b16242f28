/*
 * Lays out a highscore table of ten rows, each with rank, nickname and score text, a nation flag,
 * a dark row backdrop and a vehicle widget, under a three-column header. The Position setter
 * places every element from a vertical position and per-column x offsets, centring an 800 px wide
 * layout in the back buffer. SetSingleRunData and SetOverallData pick the header text and column
 * layout, which re-runs the layout, then fill each row from the highscore array or with dashes.
 * They replace flag sprites and vehicle widgets per row through setFlag and setCar.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dragonfly;
using System.Collections.Generic;
using System;

namespace RenviRen
{
	public class gxLeaderboardsWidget
	{
		/// <summary>
		/// Every row loop runs to _numScores, so it must not exceed the ten rows the constructor
		/// builds.
		/// </summary>
		public int NumScores
		{
			get { return _numScores; }
			set { _numScores = value; }
		}
		
		public float Position
		{
			get { return _position; }
			set
			{
				_position = value;
				
				float w = xCore.Settings.BackBufferWidth;
				// Horizontal offset that centres the 800 px layout; a 1280 px buffer gives 240.
				float wdelta = (w - 800) / 2;
				float y = 0;

				_header[0].Position = new Vector2(wdelta + _headerOffsetX[0], _position);
				_header[1].Position = new Vector2(wdelta + _headerOffsetX[1], _position);
				_header[2].Position = new Vector2(wdelta + _headerOffsetX[2], _position);

				for(int i = 0; i < _numScores; i++)
				{
					// Rows start 100 px below the header and are 90 px apart, so row 9 sits at
					// position + 910.
					y = _position + 100 + i * 90;
					_data[i][0].Position = new Vector2(wdelta + _dataOffsetX[0], y);
					_data[i][1].Position = new Vector2(wdelta + _dataOffsetX[1], y);
					_data[i][2].Position = new Vector2(wdelta + _dataOffsetX[2], y);

					// A flag is null after setFlag receives "null", so it is skipped here and in
					// Draw.
					if(_flags[i] != null)
					{
						_flags[i].Position.X = wdelta + 120;
						_flags[i].Position.Y = y;
					}

					_rowSprites[i].Position.X = wdelta + 10;
					_rowSprites[i].Position.Y = y;
					
					_cars[i].Position = new Vector2(wdelta + 690, y);
				}
			}
		}

		private List<xTextList> _data = new List<xTextList>();
		private List<xSprite> _rowSprites = new List<xSprite>();
		private List<xSprite> _flags = new List<xSprite>();
		private List<gxVehicleMetroWidget> _cars = new List<gxVehicleMetroWidget>();

		private float[] _headerOffsetX = new float[3];
		private float[] _dataOffsetX = new float[3];

		private int _numScores = 10;

		private xScreen _screen;
		private xTextList _header;
		private float _position;

		public gxLeaderboardsWidget(xScreen screen)
		{
			// Builds all rows up front; flags start at scale 0 and cars hidden until data arrives.
			for(int i = 0; i < _numScores; i++)
			{
				_data.Add(new xTextList("mainfont_36", gxAssets.Common, 3));
				_data[i].Scale = 0.8f;
				_data[i].Layer = 0.8f;
				_data[i].Color = new Color(255, 255, 255);
				_data[i].VerticalAlignment = xVerticalAlignment.Middle;
				_data[i].HorizontalAlignment = xHorizontalAlignment.Left;
				_data[i][0].HorizontalAlignment = xHorizontalAlignment.Center;
				_data[i][2].HorizontalAlignment = xHorizontalAlignment.Center;
				_data[i][0].Text = "#" + (i + 1).ToString("#,###", xCore.Culture);
				_data[i][1].Text = "-----";
				_data[i][2].Text = "----";

				_flags.Add(xSprite.CreateFromSpritesheet("default", "ss_flags", screen.SharedAssets));
				_flags[i].HorizontalAlignment = xHorizontalAlignment.Center;
				_flags[i].VerticalAlignment = xVerticalAlignment.Middle;
				_flags[i].Layer = 0.5f;
				_flags[i].Scale = 0f;

				_rowSprites.Add(xSprite.CreateFromSpritesheet("misc_highscore_row", "ss_other", screen.SharedAssets));
				_rowSprites[i].HorizontalAlignment = xHorizontalAlignment.Left;
				_rowSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
				_rowSprites[i].Layer = 0.99f;
				_rowSprites[i].Color = Color.Black * 0.8f;
				
				_cars.Add(new gxVehicleMetroWidget(new gxHighscoreVehicleData(), screen.SharedAssets));
				_cars[i].IsVisible = false;
			}

			_header = new xTextList("mainfont_36", gxAssets.Common, 3);
			_header.HorizontalAlignment = xHorizontalAlignment.Left;
			_header[0].HorizontalAlignment = xHorizontalAlignment.Center;
			_header[2].HorizontalAlignment = xHorizontalAlignment.Center;
			_header.VerticalAlignment = xVerticalAlignment.Bottom;
			_header.Scale = 1f;
			_header.Color = new Color(50, 50, 50);
			_header[0].Text = "Vehicle";
			_header[1].Text = "Nickname";
			_header[2].Text = "Score";

			// Runs the Position setter once so every element gets its initial place.
			setThreeColumns();

			_screen = screen;
		}

		public void Draw(SpriteBatch sb)
		{
			_header.Draw(sb);

			for(int i = 0; i < _data.Count; i++)
			{
				_data[i].Draw(sb);
			}

			for(int i = 0; i < _cars.Count; i++)
			{
				if(_flags[i] != null)
					_flags[i].Draw(sb);
			
				_cars[i].Draw(sb);
				_rowSprites[i].Draw(sb);
			}
		}

		public void Dispose()
		{
			// Only the text and flag lists are emptied; row backdrops and cars remain.
			_data.Clear();
			_flags.Clear();
		}

		public void SetSingleRunData(gxSingleRunHighscoreData data, gxLeaderboardsType type)
		{
			string score = string.Empty;
		
			setHeaders(type);
			setThreeColumns();

			for(int i = 0; i < _numScores; i++)
			{
				// Rows beyond the returned scores show dashes, a hidden car and no flag.
				if(i < data.Highscores.Length)
				{
					switch(type)
					{
						case gxLeaderboardsType.Distance_Single: score = data.Highscores[i].Distance.ToString("#,###m", xCore.Culture); break;
						case gxLeaderboardsType.Cash_Single: score = data.Highscores[i].CashEarned.ToString("$#,###", xCore.Culture); break;
						case gxLeaderboardsType.MostFlips: score = data.Highscores[i].MostFlips.ToString("#,###", xCore.Culture); break;
						case gxLeaderboardsType.LongestJump: score = data.Highscores[i].LongestJump.ToString("#,###m", xCore.Culture); break;
					}

					// Nicknames are URI-escaped, so "a%20b" shows as "a b".
					_data[i][1].Text = Uri.UnescapeDataString(data.Highscores[i].Nickname);
					_data[i][2].Text = score;
					
					setFlag(data.Highscores[i].NationCode, i);
					setCar(data.Highscores[i].VehicleData, i);
				}
				else
				{
					_data[i][1].Text = "-----";
					_data[i][2].Text = "----";
					
					_cars[i].IsVisible = false;

					setFlag("null", i);
				}

				// The rank text is rewritten for every row, giving "#1" to "#10".
				_data[i][0].Text = "#" + (i + 1).ToString("#,###", xCore.Culture);
			}
		}
		
		public void SetOverallData(gxOverallHighscoreData data, gxLeaderboardsType type)
		{
			string score = string.Empty;
			
			setHeaders(type);
			// The overall tables have no vehicle column, so the score moves to x 580 and cars stay
			// hidden.
			setTwoColumns();
			
			for(int i = 0; i < _numScores; i++)
			{
				if(i < data.Highscores.Length)
				{
					switch(type)
					{
						case gxLeaderboardsType.Distance_Overall: score = data.Highscores[i].TotalDistance.ToString("#,###m", xCore.Culture); break;
						case gxLeaderboardsType.Cash_Overall: score = data.Highscores[i].TotalCashEarned.ToString("$#,###", xCore.Culture); break;
						case gxLeaderboardsType.Cars: score = data.Highscores[i].NumCars.ToString("#,###", xCore.Culture); break;
					}
					
					_data[i][0].Text = "----";
					_data[i][1].Text = Uri.UnescapeDataString(data.Highscores[i].Nickname);
					_data[i][2].Text = score;
					
					setFlag(data.Highscores[i].NationCode, i);
					
					_cars[i].IsVisible = false;
				}
				else
				{
					_data[i][1].Text = "-----";
					_data[i][2].Text = "----";
					
					_cars[i].IsVisible = false;

					setFlag("null", i);
				}
				
				_data[i][0].Text = "#" + (i + 1).ToString("#,###", xCore.Culture);
			}
		}

		/// <summary>
		/// Column 0 of the header (Vehicle) sits at x 690 over the car widgets, while data column 0
		/// holds the rank at x 50; assigning Position to itself re-runs the layout with the new
		/// offsets.
		/// </summary>
		private void setThreeColumns()
		{
			_headerOffsetX[0] = 690;
			_headerOffsetX[1] = 100;
			_headerOffsetX[2] = 490;
			
			_dataOffsetX[0] = 50;
			_dataOffsetX[1] = 150f;
			_dataOffsetX[2] = 490;

			Position = Position;
		}

		private void setTwoColumns()
		{
			_headerOffsetX[0] = -100; // Out of frame since it's blank.
			_headerOffsetX[1] = 100;
			_headerOffsetX[2] = 580;
			
			_dataOffsetX[0] = 50;
			_dataOffsetX[1] = 150f;
			_dataOffsetX[2] = 580;

			Position = Position;
		}

		private void setHeaders(gxLeaderboardsType type)
		{
			string[] headers =
			{
				"Vehicle",
				"Nickname",
				"Distance"
			};

			// The overall types blank the vehicle header, which setTwoColumns also moves off
			// screen.
			switch(type)
			{
				case gxLeaderboardsType.Distance_Single: headers[2] = "Distance"; break;
				case gxLeaderboardsType.Cash_Single: headers[2] = "Cash"; break;
				case gxLeaderboardsType.MostFlips: headers[2] = "Flips"; break;
				case gxLeaderboardsType.LongestJump: headers[2] = "Distance"; break;
				
				case gxLeaderboardsType.Distance_Overall: headers[0] = string.Empty; headers[2] = "Distance"; break;
				case gxLeaderboardsType.Cash_Overall: headers[0] = string.Empty; headers[2] = "Cash"; break;
				case gxLeaderboardsType.Cars: headers[0] = string.Empty; headers[2] = "No. Cars"; break;
			}

			_header[0].Text = headers[0];
			_header[1].Text = headers[1];
			_header[2].Text = headers[2];
		}

		/// <summary>
		/// The vehicle data is URI-unescaped JSON; on success a new widget replaces the row's old
		/// one at the same position, and on any exception the existing widget is hidden instead.
		/// </summary>
		private void setCar(string data, int index)
		{
			try
			{
				data = Uri.UnescapeDataString(data);
				gxHighscoreVehicleData carData = xJSON.Deserialize<gxHighscoreVehicleData>(data);
				Vector2 pos = _cars[index].Position;
				_cars[index] = new gxVehicleMetroWidget(carData, _screen.SharedAssets);
				_cars[index].Position = pos;
			}
			catch(Exception)
			{
				_cars[index].IsVisible = false;
			}
		}

		private void setFlag(string nationCode, int index)
		{
			// The string "null" clears the row's flag, so the row draws no flag until a real code
			// arrives.
			if(nationCode == "null")
			{
				_flags[index] = null;
				return;
			}
		
			// A row whose flag was null gets Vector2.Zero here and keeps it until the Position
			// setter runs again.
			Vector2 pos = _flags[index] != null ? _flags[index].Position : Vector2.Zero;

			try
			{
				_flags[index] = xSprite.CreateFromSpritesheet(nationCode.ToLower(), "ss_flags", _screen.SharedAssets);
				// Scales each flag to 20 px tall; a source 40 px high gives 0.5.
				_flags[index].Scale = 20f / _flags[index].SourceRectangle.Height;
			}
			catch
			{
				// An unknown nation code falls back to the default flag at scale 0, which draws
				// nothing.
				_flags[index] = xSprite.CreateFromSpritesheet("default", "ss_flags", _screen.SharedAssets);
				_flags[index].Scale = 0;
			}

			_flags[index].HorizontalAlignment = xHorizontalAlignment.Center;
			_flags[index].VerticalAlignment = xVerticalAlignment.Middle;
			_flags[index].Layer = 0.5f;
			_flags[index].Position = pos;
		}
	}
}
