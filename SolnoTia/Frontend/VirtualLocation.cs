/*
 * Draws and handles one row in a scrollable location list that sits on a VirtualCategoryPanel. The
 * row shows a country card with a flag or lightning bolt, its name, an optional "Temporarily
 * unavailable" badge and a right-hand indicator (check, star, expand or collapse icon). When
 * expanded, it also shows one 34-pixel sub-row per entry in States. The row's vertical position is
 * found by walking the owner's filtered list, or its fastest, favorites and all-locations
 * sections, and summing row heights. OnMouseMove sets the Hot and FavoriteOrExpand flags on the
 * row and its sub-rows, Draw reads them, and OnMouseUp acts on them. That action toggles
 * expansion, adds or removes favorites (saved as JSON in Settings), or sets the owner's
 * SelectedLocation. After Expanded changes, UpdateBounds must run so Height matches the sub-row
 * count.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Newtonsoft.Json;

using RensaRix.Shared;

using SolnoTia.Backend;
using SolnoTia.Properties;

namespace SolnoTia.Frontend
{
	/// <summary>
	/// The same type serves both as a top-level row owned by a VirtualCategoryPanel and as a state
	/// sub-row whose Owner is another VirtualLocation, assigned in p_States_ItemAdded.
	/// </summary>
	public class VirtualLocation : VirtualItem
	{
		/// <summary>
		/// Set only by the constructor; Draw and OnMouseUp read its Name, State, CountryCode, ID
		/// and Flag on every paint and click.
		/// </summary>
		private Country p_Country = null;

		/// <summary>
		/// When true, Draw paints the sub-rows and UpdateBounds grows Height; the setter itself
		/// does not touch Height.
		/// </summary>
		private bool p_Expanded = false;
		public event EventHandler ExpandedChanged;

		private Font p_StateFont = null;
		public event VirtualItemEventHandler StateAdded;
		public event EventHandler StateFontChanged;
		public event VirtualItemEventHandler StateRemoved;

		[DefaultValue(false)]
		public new float Alpha
		{
			get
			{
				return base.Alpha;
			}
			set
			{
				// The comparison uses the unclamped value, and the clamp then keeps the stored
				// value in 0..1; for example 1.5 is stored as 1.0 and -0.2 as 0. Draw derives all
				// icon opacities from this value.
				if (!Alpha.Equals(value))
				{
					if (value < 0)
					{
						value = 0;
					}

					if (value > 1.00f)
					{
						value = 1.00f;
					}

					base.Alpha = value;
				}
			}
		}

		[Browsable(false), DefaultValue(null)]
		public Country Country
		{
			get
			{
				return p_Country;
			}
		}

		[DefaultValue(false)]
		public new bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				if (!Enabled.Equals(value))
				{
					base.Enabled = value;
					// Repaints because Draw switches to the disabled text color and drops the
					// hover highlight when the row is disabled; HitTest also rejects disabled
					// rows.
					Invalidate();
				}
			}
		}

		[Browsable(false), DefaultValue(false)]
		public bool Expanded
		{
			get { return p_Expanded; }
			set
			{
				if (!p_Expanded.Equals(value))
				{
					p_Expanded = value;
					OnExpandedChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// True while the pointer is over the right-hand 80-pixel icon column (see OnMouseMove);
		/// OnMouseUp treats a click there as expand/collapse or a favorite toggle instead of a
		/// selection.
		/// </summary>
		private bool p_FavoriteOrExpand = false;
		[DefaultValue(false), Browsable(false)]
		public bool FavoriteOrExpand
		{
			get
			{
				return p_FavoriteOrExpand;
			}
			set
			{
				if (!p_FavoriteOrExpand.Equals(value))
				{
					p_FavoriteOrExpand = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Only meaningful on sub-rows: the parent row's OnMouseMove sets it when the pointer is
		/// inside the sub-row's 34-pixel band, Draw highlights that band, and OnMouseUp acts on the
		/// hot sub-row.
		/// </summary>
		private bool p_Hot = false;
		[DefaultValue(false), Browsable(false)]
		public bool Hot
		{
			get
			{
				return p_Hot;
			}
			set
			{
				if (!p_Hot.Equals(value))
				{
					p_Hot = value;
					Invalidate();
				}
			}
		}

		[Browsable(false), DefaultValue(null)]
		public Font StateFont
		{
			get
			{
				return p_StateFont;
			}

			set
			{
				// While the field is null, any assignment, even null, counts as a change; after
				// that, only an unequal value repaints and raises StateFontChanged.
				if (p_StateFont == null || !p_StateFont.Equals(value))
				{
					p_StateFont = value;
					Invalidate();
					OnStateFontChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Screen cursor position captured on a left press; OnMouseUp treats a release within 10
		/// pixels vertically of it as a click, then resets it to the empty point.
		/// </summary>
		private Point p_MouseDownPoint = new Point();
		/// <summary>
		/// Sub-rows of this row; each is a VirtualLocation whose Owner is this row while it is in
		/// the collection.
		/// </summary>
		private VirtualItemCollection p_States = null;

		[Browsable(false), DefaultValue(null)]
		public VirtualItemCollection States
		{
			get
			{
				return p_States;
			}
		}

		private bool p_Unavailable = false;
		[DefaultValue(false), Browsable(false)]
		public bool Unavailable
		{
			// Draw greys the name and adds the badge when this is true, and HitTest then returns
			// false; the setter does not call Invalidate, so the change appears on the next
			// repaint.
			get { return p_Unavailable; }
			set
			{
				if (!p_Unavailable.Equals(value))
				{
					p_Unavailable = value;
				}
			}
		}

		private Font p_UnavailableFont = null;
		public event EventHandler UnavailableFontChanged;

		[Browsable(false), DefaultValue(null)]
		public Font UnavailableFont
		{
			get
			{
				return p_UnavailableFont;
			}

			set
			{
				if (p_UnavailableFont == null || !p_UnavailableFont.Equals(value))
				{
					p_UnavailableFont = value;
					Invalidate();
					OnUnavailableFontChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Height 68 is the collapsed row: Draw uses Height - 10 for the card, leaving a 10-pixel
		/// gap below it. The fonts set here are replaced by pixel-size fonts in UpdateFonts.
		/// Exceptions are logged and swallowed, so a failure leaves the remaining fields at their
		/// initial values.
		/// </summary>
		public VirtualLocation(Country country)
			: base()
		{
			try
			{
				Height = 68;

				p_Country = country;
				p_Expanded = false;
				p_StateFont = new Font(SystemFonts.MenuFont.FontFamily, 12.0f);
				p_FavoriteOrExpand = false;
				p_Hot = false;
				p_MouseDownPoint = new Point();
				// The handlers hooked here give every state added later its Owner, which Draw,
				// Invalidate and the input gates rely on.
				p_States = new VirtualItemCollection(this);
				p_States.ItemAdded += new VirtualItemEventHandler(p_States_ItemAdded);
				p_States.ItemRemoved += new VirtualItemEventHandler(p_States_ItemRemoved);
				p_Unavailable = false;
				p_UnavailableFont = new Font(SystemFonts.MenuFont.FontFamily, 10.0f);
			}
			catch (Exception e)
			{
				Global.LogEvent(GetType(), e, false, true, true);
			}
		}

		/// <summary>
		/// Paints only when Owner is a VirtualCategoryPanel whose Parent is a VirtualUserControl;
		/// otherwise nothing is drawn. The order is shadow, card, icon, name, badge, sub-rows,
		/// right-column indicator and then child controls, and later layers paint over earlier
		/// ones.
		/// </summary>
		public override void Draw(Graphics g, Point offset)
		{
			try
			{
				if (Owner == null)
				{
					return;
				}

				VirtualCategoryPanel owner = Owner as VirtualCategoryPanel;
				if (owner != null)
				{
					VirtualUserControl parent = owner.Parent as VirtualUserControl;
					// Unscrolled layout position, used only to offset the child controls drawn at
					// the end.
					Rectangle scrollBounds = GetBounds(136);
					Color colorI = Color.White;
					Color colorF = Color.White;
					Color textColor = Color.Black;
					Color textColor2 = Color.Black;
					float radius = 28;
					// The card is inset 22 pixels on each side; with an owner width of 400 it is
					// 356 wide and Height - 10 tall.
					RectangleF rMain = new RectangleF(offset.X + 22, offset.Y, owner.Width - 44, Height - 10);
					// Top of the first sub-row band, just under the 58-pixel header area; each
					// sub-row adds 34. Three states put sub-rows at 58, 92 and 126.
					int state2Location = 58;
					int state2DataLocation = 0;
					// alphaS2 is the expand/collapse icon opacity and alphaF the star opacity;
					// both start faint (Alpha/5 and Alpha/12) and are raised below on hover or for
					// favorites.
					float alphaS2 = Alpha / 5f;
					float alphaF = Alpha / 12f;
					bool favoriteHasFastest = false;
					bool favoriteTrue = false;

					if (parent != null)
					{
						// Because this is an if/else-if chain, a disabled or unavailable row never
						// gets the hover highlight, whatever the mouse state.
						if (!Enabled || p_Unavailable)
						{
							textColor = Global.DisabledColor;
						}
						else if (IsMouseDown || IsMouseOver)
						{
							// The header is highlighted only when collapsed or for the "Fastest"
							// row; an expanded country highlights its hot sub-row instead.
							if (!p_Expanded || p_Country.Name.Equals("Fastest"))
							{
								colorI = Global.InfoColor;
								colorF = Global.Darken(Global.InfoColor, 5);
							}

							// Full icon opacity when the pointer is over the icon column;
							// otherwise Alpha/4.5.
							if (p_FavoriteOrExpand)
							{
								alphaS2 = Alpha;
							}
							else
							{
								alphaS2 = Alpha / 4.5f;
							}
						}

						Global.DrawShadow(g, new RectangleF(offset.X - 20, offset.Y - 20, owner.Width + 40, Height + 40), Color.FromArgb(10, Color.Black), 20);

						using (Brush brush = new LinearGradientBrush(rMain, colorI, colorF, LinearGradientMode.Vertical))
						{
							Global.FillRoundedRectangle(g, rMain, brush, radius);
						}

						// The "Fastest" row shows a lightning bolt instead of a flag. When not
						// hovered, it lays a 220-alpha fill of colorI over the card.
						if (p_Country.Name.Equals("Fastest"))
						{
							if (!IsMouseDown && !IsMouseOver)
							{
								using (SolidBrush brush = new SolidBrush(Color.FromArgb(220, colorI)))
								{
									Global.FillRoundedRectangle(g, new RectangleF(offset.X + 22, offset.Y, owner.Width - 44, Height - 10), brush, radius);
								}
							}

							Global.DrawLightningBolt(g, new Rectangle(offset.X + 37, offset.Y + 13, 30, 30), false);
						}
						else if (p_Country.Flag != null)
						{
							g.DrawImage(p_Country.Flag, new Rectangle(offset.X + 37, offset.Y + 13, 30, 30), 0, 0, p_Country.Flag.Width, p_Country.Flag.Height, GraphicsUnit.Pixel);

							// Favorite entries built in OnMouseUp with names such as "Fastest, "
							// plus a code get a small yellow-style bolt over the flag's upper
							// right.
							if (p_Country.Name.Contains("Fastest, "))
							{
								Global.DrawLightningBolt(g, new Rectangle(offset.X + 55, offset.Y + 10, 17, 17), true);
							}
						}

						// The name fills the 58-pixel header band from x+80, leaving 70 pixels on
						// the right for the indicator column.
						Global.DrawString(g, p_Country.Name, Font, textColor, new Rectangle(offset.X + 80, offset.Y, owner.Width - 150, state2Location), recenter: true);

						if (p_Unavailable)
						{
							// The badge goes right after the measured name. With a 120-pixel name
							// and 140-pixel badge text, the badge starts at offset.X + 210 and is
							// 150 by 18 with corner radius 16.
							Size size = Global.MeasureString(g, p_Country.Name, Font, new Size(owner.Width - 150, state2Location), recenter: true);
							int x = size.Width;
							size = Global.MeasureString(g, "Temporarily unavailable", p_UnavailableFont, new Size(owner.Width - 150, state2Location), recenter: true);
							int width = size.Width;
							Rectangle rect = new Rectangle(offset.X + 90 + x, offset.Y + 20, width + 10, 18);
							using (SolidBrush brush = new SolidBrush(Global.ControlColor))
							{
								Global.FillRoundedRectangle(g, rect, brush, radius - 12);
							}

							Global.DrawString(g, "Temporarily unavailable", p_UnavailableFont, Global.DisabledTextColor, rect, StringAlignment.Center, StringAlignment.Center, true, true, false, null);
						}

						if (p_Expanded)
						{
							// For each sub-row, a favorite with the same State and CountryCode
							// turns its star yellow at Alpha/1.75; these values are reset at the
							// end of the iteration.
							foreach (VirtualLocation s in p_States)
							{
								foreach (VirtualLocation favLocation in owner.Favorites)
								{
									if (favLocation.Country.State.Equals(s.Country.State) && favLocation.Country.CountryCode.Equals(s.Country.CountryCode))
									{
										favoriteHasFastest = true;
										textColor2 = Global.LogoColor_Yellow;
										alphaF = Alpha / 1.75f;
										break;
									}
								}

								// A hovered sub-row gets a highlight band from x+70. If the
								// pointer is also on its icon column, the star goes to full Alpha
								// when already a favorite, or to Alpha/6 otherwise.
								if (s.Hot)
								{
									if (s.FavoriteOrExpand)
									{
										if (favoriteHasFastest)
										{
											alphaF = Alpha;
										}
										else
										{
											alphaF = Alpha / 6f;
										}
									}

									using (Brush brush = new LinearGradientBrush(new Rectangle(offset.X + 70, offset.Y + state2Location, owner.Width - 70 - 32, 34), Global.InfoColor, Global.Darken(Global.InfoColor, 5), LinearGradientMode.Vertical))
									{
										Global.FillRoundedRectangle(g, new Rectangle(offset.X + 70, offset.Y + state2Location, owner.Width - 70 - 33, 34), brush, radius + 4);
									}
								}

								// The "Fastest" sub-row gets a tinted bolt; every other state gets
								// the carriage-return glyph.
								if (s.Country.State.Equals("Fastest"))
								{
									Global.DrawImage(g, Resources.LightningBolt, new Rectangle(offset.X + 45, offset.Y + state2Location + 9, Resources.LightningBolt.Width, Resources.LightningBolt.Height), Global.LogoColor_Yellow);
								}
								else
								{
									g.DrawImage(Resources.CarriageReturn, offset.X + 45, offset.Y + state2Location + 10, Resources.CarriageReturn.Width, Resources.CarriageReturn.Height);
								}

								Global.DrawString(g, s.Country.State, p_StateFont, textColor, new Rectangle(offset.X + 80, offset.Y + state2Location, owner.Width - 150, 34), recenter: true);

								// The selected location (matched on State and ID) wins over the
								// current one: green check for selected, CheckColor for current.
								// While the pointer is on the icon column, the star replaces the
								// check so the favorite can be toggled.
								if (owner.SelectedLocation != null && owner.SelectedLocation.Country.State.Equals(s.Country.State) && owner.SelectedLocation.Country.ID.Equals(s.Country.ID))
								{
									if (s.FavoriteOrExpand)
									{
										Global.DrawImage(g, Resources.Star, new Rectangle(offset.X + owner.Width - 61, offset.Y + state2Location + 7, 18, 18), textColor2, alphaF);
									}
									else
									{
										Global.DrawCheck(g, new Point(offset.X + owner.Width - 63, offset.Y + state2Location + 6), Global.LogoColor_Green);
									}
								}
								else if (owner.CurrentLocation != null && owner.CurrentLocation.Country.State.Equals(s.Country.State) && owner.CurrentLocation.Country.ID.Equals(s.Country.ID))
								{
									if (s.FavoriteOrExpand)
									{
										Global.DrawImage(g, Resources.Star, new Rectangle(offset.X + owner.Width - 61, offset.Y + state2Location + 7, 18, 18), textColor2, alphaF);
									}
									else
									{
										Global.DrawCheck(g, new Point(offset.X + owner.Width - 63, offset.Y + state2Location + 6), Global.CheckColor);
									}
								}
								else
								{
									// Records a hovered icon on a "Fastest" sub-row that is
									// neither selected nor current; the header check below is then
									// hidden.
									if (s.FavoriteOrExpand && s.Country.State.Equals("Fastest"))
									{
										favoriteTrue = true;
									}

									Global.DrawImage(g, Resources.Star, new Rectangle(offset.X + owner.Width - 61, offset.Y + state2Location + 7, 18, 18), textColor2, alphaF);
								}

								// Resets the per-sub-row values so the next sub-row starts from
								// the defaults and sits 34 pixels lower.
								favoriteHasFastest = false;
								textColor2 = Color.Black;
								alphaF = Alpha / 12f;
								state2Location += 34;
							}
						}

						// For the "Fastest" row, a null SelectedLocation means it is the choice,
						// which matches OnMouseUp setting null on click. Green check in that case;
						// otherwise CheckColor when a different location is selected and there is
						// no current location.
						if (p_Country.Name.Equals("Fastest"))
						{
							if (owner.SelectedLocation == null)
							{
								Global.DrawCheck(g, new Point(offset.X + owner.Width - 63, offset.Y + 18), Global.LogoColor_Green);
							}
							else if (owner.SelectedLocation != null && !owner.SelectedLocation.Country.Name.Equals("Fastest") && owner.CurrentLocation == null)
							{
								Global.DrawCheck(g, new Point(offset.X + owner.Width - 63, offset.Y + 18), Global.CheckColor);
							}
						}
						else
						{
							// bB1 and bB1_2 mark that the selected or current location lies in
							// this row's states, or matches it further below; they steer which
							// indicator branch runs.
							bool bB1 = false;
							bool bB1_2 = false;

							if (p_Expanded)
							{
								// Adding 46 moves the header's check or star from y+18/20 to
								// y+64/66, which falls inside the first sub-row band starting at
								// 58.
								state2DataLocation = 46;
							}
							else
							{
								// For a collapsed row, the first state matching the selected
								// location sets bB1 (checked first for each state), or the first
								// matching the current location sets bB1_2.
								foreach (VirtualLocation s in p_States)
								{
									if (owner.SelectedLocation != null && owner.SelectedLocation.Country.State.Equals(s.Country.State))
									{
										bB1 = true;
										break;
									}
									else if (owner.CurrentLocation != null && owner.CurrentLocation.Country.State.Equals(s.Country.State))
									{
										bB1_2 = true;
										break;
									}
								}
							}

							// Equivalent to !p_FavoriteOrExpand || p_Expanded: false only while
							// the pointer is on the icon column of a collapsed row.
							bool test1 = (!p_FavoriteOrExpand && !p_Expanded) || p_Expanded;

							// With state selection off, the icon column toggles the country's
							// "Fastest" favorite. The star is yellow if a favorite with State
							// "Fastest" and this CountryCode exists, and is skipped when this row
							// itself is in Favorites.
							if (!Settings.Default.StateSelection)
							{
								favoriteHasFastest = false;

								foreach (VirtualLocation favLocation in owner.Favorites)
								{
									if (favLocation.Country.State.Equals("Fastest") && favLocation.Country.CountryCode.Equals(p_Country.CountryCode))
									{
										favoriteHasFastest = true;
										textColor2 = Global.LogoColor_Yellow;
										alphaF = Alpha / 1.75f;
										break;
									}
								}

								if (p_FavoriteOrExpand)
								{
									if (favoriteHasFastest)
									{
										alphaF = Alpha;
									}
									else
									{
										alphaF = Alpha / 6f;
									}
								}

								if (!owner.Favorites.Contains(this))
								{
									Global.DrawImage(g, Resources.Star, new Rectangle(offset.X + owner.Width - 61, state2DataLocation + offset.Y + 20, 18, 18), textColor2, alphaF);
								}
							}

							// Priority is a selected Name match (green check), then a current Name
							// match (CheckColor), then the expand icon when state selection is on
							// and the row is collapsed with states.
							if (test1 && !bB1 && !bB1_2)
							{
								if (owner.SelectedLocation != null && owner.SelectedLocation.Country.Name.Equals(p_Country.Name))
								{
									bB1 = true;

									// The check is hidden while a "Fastest" sub-row icon is
									// hovered, and for a collapsed row while its own icon column
									// is hovered.
									if ((p_Expanded && !favoriteTrue) || (!p_FavoriteOrExpand && !favoriteTrue))
									{
										Global.DrawCheck(g, new Point(offset.X + owner.Width - 63, state2DataLocation + offset.Y + 18), Global.LogoColor_Green);
									}
								}
								else if (owner.CurrentLocation != null && owner.CurrentLocation.Country.Name.Equals(p_Country.Name))
								{
									bB1_2 = true;

									if ((p_Expanded && !favoriteTrue) || (!p_FavoriteOrExpand && !favoriteTrue))
									{
										Global.DrawCheck(g, new Point(offset.X + owner.Width - 63, state2DataLocation + offset.Y + 18), Global.CheckColor);
									}
								}
								else if (Settings.Default.StateSelection && !p_Expanded && p_States.Count > 0)
								{
									Global.DrawImage(g, Resources.Expand, new Rectangle(offset.X + owner.Width - 61, offset.Y + 20, Resources.Expand.Width, Resources.Expand.Height), textColor, alphaS2);
								}

								// Rows with states show the collapse icon when expanded; rows
								// without states fall to the favorite/check logic below.
								if (p_States.Count > 0)
								{
									if (Settings.Default.StateSelection && p_Expanded)
									{
										Global.DrawImage(g, Resources.Collapse, new Rectangle(offset.X + owner.Width - 61, offset.Y + 20, Resources.Collapse.Width, Resources.Collapse.Height), textColor, alphaS2);
									}
								}
								else
								{
									if (!bB1 && !bB1_2)
									{
										favoriteTrue = false;

										foreach (VirtualLocation favLocation in owner.Favorites)
										{
											if (favLocation.Country.State.Equals(p_Country.State) && favLocation.Country.CountryCode.Equals(p_Country.CountryCode))
											{
												favoriteTrue = true;
												textColor2 = Global.LogoColor_Yellow;
												alphaF = Alpha / 1.75f;
												break;
											}
										}

										if (!favoriteTrue)
										{
											textColor2 = Color.Black;
											alphaF = Alpha / 12f;
										}

										// A "Fastest, " favorite counts as selected when
										// SelectedLocation's ID equals a top-level row's ID and
										// this name is "Fastest, " plus that row's CountryCode. A
										// state favorite counts when the states and IDs match.
										if (owner.SelectedLocation != null)
										{
											foreach (VirtualLocation sl in owner.LocationsAll)
											{
												if (owner.SelectedLocation.Country.ID.Equals(sl.Country.ID) && p_Country.Name.Equals("Fastest, " + sl.Country.CountryCode))
												{
													bB1 = true;
													break;
												}
												else
												{
													foreach (VirtualLocation s in sl.States)
													{
														if (owner.SelectedLocation.Country.State.Equals(s.Country.State) && p_Country.State.Equals(s.Country.State) && owner.SelectedLocation.Country.ID.Equals(p_Country.ID))
														{
															bB1 = true;
															break;
														}
													}
												}
											}
										}

										// The check shows only while the pointer is off the icon
										// column, so hovering reveals the star for toggling.
										if (bB1 && !p_FavoriteOrExpand)
										{
											Global.DrawCheck(g, new Point(offset.X + owner.Width - 63, state2DataLocation + offset.Y + 18), Global.LogoColor_Green);
										}
										else
										{
											Global.DrawImage(g, Resources.Star, new Rectangle(offset.X + owner.Width - 61, state2DataLocation + offset.Y + 20, 18, 18), textColor2, alphaF);
										}
									}
								}
							}
							else if (p_States.Count > 0)
							{
								if (Settings.Default.StateSelection && p_Expanded)
								{
									Global.DrawImage(g, Resources.Collapse, new Rectangle(offset.X + owner.Width - 61, offset.Y + 20, Resources.Collapse.Width, Resources.Collapse.Height), textColor, alphaS2);
								}
								else if (owner.SelectedLocation != null && !p_FavoriteOrExpand && owner.SelectedLocation.Country.CountryCode.Equals(p_Country.CountryCode))
								{
									Global.DrawCheck(g, new Point(offset.X + owner.Width - 63, state2DataLocation + offset.Y + 18), Global.LogoColor_Green);
								}
								else if (owner.CurrentLocation != null && !p_FavoriteOrExpand && owner.CurrentLocation.Country.CountryCode.Equals(p_Country.CountryCode))
								{
									Global.DrawCheck(g, new Point(offset.X + owner.Width - 63, state2DataLocation + offset.Y + 18), Global.CheckColor);
								}
								else if (Settings.Default.StateSelection)
								{
									Global.DrawImage(g, Resources.Expand, new Rectangle(offset.X + owner.Width - 61, offset.Y + 20, Resources.Expand.Width, Resources.Expand.Height), textColor, alphaS2);
								}
							}
							else if (!bB1 && !bB1_2)
							{
								favoriteTrue = false;

								foreach (VirtualLocation favLocation in owner.Favorites)
								{
									if (favLocation.Country.State.Equals(p_Country.State) && favLocation.Country.CountryCode.Equals(p_Country.CountryCode))
									{
										favoriteTrue = true;
										textColor2 = Global.LogoColor_Yellow;
										alphaF = Alpha;
										break;
									}
								}

								if (!favoriteTrue)
								{
									textColor2 = Color.Black;
									alphaF = Alpha / 6f;
								}

								// A "Fastest, " match here sets bB1, while the check below tests
								// bB1_2, which only the state match sets.
								if (owner.CurrentLocation != null)
								{
									foreach (VirtualLocation sl in owner.LocationsAll)
									{
										if (owner.CurrentLocation.Country.ID.Equals(sl.Country.ID) && p_Country.Name.Equals("Fastest, " + sl.Country.CountryCode))
										{
											bB1 = true;
											break;
										}
										else
										{
											foreach (VirtualLocation s in sl.States)
											{
												if (owner.CurrentLocation.Country.State.Equals(s.Country.State) && p_Country.State.Equals(s.Country.State) && owner.CurrentLocation.Country.ID.Equals(p_Country.ID))
												{
													bB1_2 = true;
													break;
												}
											}
										}
									}
								}

								if (bB1_2 && !p_FavoriteOrExpand)
								{
									Global.DrawCheck(g, new Point(offset.X + owner.Width - 63, state2DataLocation + offset.Y + 18), Global.LogoColor_Green);
								}
								else
								{
									Global.DrawImage(g, Resources.Star, new Rectangle(offset.X + owner.Width - 61, state2DataLocation + offset.Y + 20, 18, 18), textColor2, alphaF);
								}
							}
						}

						// Only child controls in the header band (Y below 80) are drawn, shifted
						// by the row's unscrolled position.
						foreach (VirtualControl c in VirtualControls)
						{
							if (c.Bounds.Y < 80)
							{
								c.Draw(g, new Point(offset.X + scrollBounds.X, scrollBounds.Y));
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Global.LogEvent(GetType(), e, false, true, true);
			}
		}

		/// <summary>
		/// Returns the card rectangle in scrolled terms: x 20, width owner.Width - 40, height
		/// Height - 10, starting from 136. Each section adds a 30-pixel header, then the walk adds
		/// row heights until it reaches this row. Rows more than 40 pixels above the scroll value,
		/// and this row once the walk passes 558 pixels below it, are reported at y -100. With no
		/// locations at all, y stays 136.
		/// </summary>
		public override Rectangle GetBounds()
		{
			int x = 20;
			int y = 136;
			int width = 0;
			int height = Height - 10;
			int tmpY = 0;
			bool onScreen = false;

			try
			{
				if (Owner != null)
				{
					VirtualCategoryPanel owner = Owner as VirtualCategoryPanel;
					if (owner != null)
					{
						width = owner.Width - 40;
						UI ui = owner.Parent as UI;

						if (ui != null)
						{
							if (owner.LocationsAll.Count > 0)
							{
								if (owner.LocationsFiltered.Count > 0)
								{
									y += 30;

									for (int i = 0; i < owner.LocationsFiltered.Count; i++)
									{
										VirtualLocation l = owner.LocationsFiltered[i] as VirtualLocation;
										if (l == null) { break; }

										// A row above the window is moved to -100 only for the
										// equality test; tmpY restores the running total before
										// the next row's height is added.
										if (y < (ui.VerticalScroll.Value - 40))
										{
											tmpY = y;
											y = -100;
										}

										// Past the bottom of the window the walk stops and returns
										// y -100, even when this row lies further down.
										if (y > (ui.VerticalScroll.Value + 558))
										{
											tmpY = y;
											y = -100;
											onScreen = true;
										}

										if (onScreen)
										{
											return new Rectangle(x, y, width, height);
										}

										if (l.Equals(this))
										{
											return new Rectangle(x, y, width, height);
										}

										if (tmpY != 0)
										{
											y = tmpY + l.Height;
										}
										else
										{
											y += l.Height;
										}

										tmpY = 0;
									}
								}
								else
								{
									y += 30;

									if (owner.FastestLocation.Equals(this))
									{
										return new Rectangle(x, y, width, height);
									}
									else
									{
										y += owner.FastestLocation.Height;
									}

									if (owner.Favorites.Count > 0)
									{
										y += 30;

										for (int j = 0; j < owner.Favorites.Count; j++)
										{
											VirtualLocation a = owner.Favorites[j] as VirtualLocation;
											if (a == null) { break; }

											if (y < (ui.VerticalScroll.Value - 40))
											{
												tmpY = y;
												y = -100;
											}

											if (y > (ui.VerticalScroll.Value + 558))
											{
												tmpY = y;
												y = -100;
												onScreen = true;
											}

											if (onScreen)
											{
												return new Rectangle(x, y, width, height);
											}

											if (a.Equals(this))
											{
												return new Rectangle(x, y, width, height);
											}

											if (tmpY != 0)
											{
												y = tmpY + a.Height;
											}
											else
											{
												y += a.Height;
											}

											tmpY = 0;
										}
									}

									y += 30;

									for (int i = 0; i < owner.LocationsAll.Count; i++)
									{
										VirtualLocation l = owner.LocationsAll[i] as VirtualLocation;
										if (l == null) { break; }

										if (y < (ui.VerticalScroll.Value - 40))
										{
											tmpY = y;
											y = -100;
										}

										if (y > (ui.VerticalScroll.Value + 558))
										{
											tmpY = y;
											y = -100;
											onScreen = true;
										}

										if (onScreen)
										{
											return new Rectangle(x, y, width, height);
										}

										if (l.Equals(this))
										{
											return new Rectangle(x, y, width, height);
										}

										if (tmpY != 0)
										{
											y = tmpY + l.Height;
										}
										else
										{
											y += l.Height;
										}

										tmpY = 0;
									}
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Global.LogEvent(GetType(), e, false, true, true);
			}

			return new Rectangle(x, y, width, height);
		}

		/// <summary>
		/// Unscrolled layout position: x 0, full owner width and full Height, starting at offsetY.
		/// Example with offsetY 136, no filter, a 68-pixel fastest row, two 68-pixel favorites and
		/// this as the second all-locations row: 136+30+68+30+136+30+68 gives 498.
		/// </summary>
		public Rectangle GetBounds(int offsetY)
		{
			int x = 0;
			int y = offsetY;
			int width = 0;
			int height = Height;

			try
			{
				if (Owner != null)
				{
					VirtualCategoryPanel owner = Owner as VirtualCategoryPanel;
					if (owner != null)
					{
						width = owner.Width;

						if (owner.LocationsAll.Count > 0)
						{
							if (owner.LocationsFiltered.Count > 0)
							{
								y += 30;

								for (int i = 0; i < owner.LocationsFiltered.Count; i++)
								{
									VirtualLocation location = owner.LocationsFiltered[i] as VirtualLocation;
									if (location == null) { break; }

									if (location.Equals(this))
									{
										return new Rectangle(x, y, width, height);
									}
									else
									{
										y += location.Height;
									}
								}
							}
							else
							{
								y += 30;

								if (owner.FastestLocation.Equals(this))
								{
									return new Rectangle(x, y, width, height);
								}
								else
								{
									y += owner.FastestLocation.Height;
								}

								if (owner.Favorites.Count > 0)
								{
									y += 30;

									for (int i = 0; i < owner.Favorites.Count; i++)
									{
										VirtualLocation location = owner.Favorites[i] as VirtualLocation;
										if (location == null) { break; }

										if (location.Equals(this))
										{
											return new Rectangle(x, y, width, height);
										}
										else
										{
											y += location.Height;
										}
									}
								}

								y += 30;

								for (int i = 0; i < owner.LocationsAll.Count; i++)
								{
									VirtualLocation locationAll = owner.LocationsAll[i] as VirtualLocation;
									if (locationAll == null) { break; }

									if (locationAll.Equals(this))
									{
										return new Rectangle(x, y, width, height);
									}
									else
									{
										y += locationAll.Height;
									}
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Global.LogEvent(GetType(), e, false, true, true);
			}

			return new Rectangle(x, y, width, height);
		}

		public override bool HitTest(MouseEventArgs e)
		{
			// Rejects hits while the owning panel is disabled, or this row is disabled or
			// unavailable; otherwise it tests against the scrolled GetBounds().
			if (Owner != null && Owner is VirtualPanel p && !p.Enabled)
			{
				return false;
			}

			if (!Enabled || p_Unavailable)
			{
				return false;
			}

			return GetBounds().Contains(new Point(e.X, e.Y));
		}

		/// <summary>
		/// Repaints through the owner: a category panel or panel invalidates, and also updates at
		/// once on Linux. A sub-row forwards to its parent row, which reaches the panel. Nothing
		/// happens when Owner is null.
		/// </summary>
		public override void Invalidate()
		{
			if (Owner != null)
			{
				VirtualCategoryPanel owner = Owner as VirtualCategoryPanel;
				if (owner != null)
				{
					owner.Invalidate();

					if (Platform.IsLinux)
					{
						owner.Update();
					}

					return;
				}

				VirtualPanel parent = Owner as VirtualPanel;
				if (parent != null)
				{
					parent.Invalidate();

					if (Platform.IsLinux)
					{
						parent.Update();
					}

					return;
				}

				VirtualLocation location = Owner as VirtualLocation;
				if (location != null)
				{
					location.Invalidate();
					return;
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			try
			{
				if (e.Button.Equals(MouseButtons.Left))
				{
					// Stores the screen cursor position rather than e's coordinates, because
					// OnMouseUp compares it with Cursor.Position.
					p_MouseDownPoint = Cursor.Position;
				}
			}
			catch (Exception except)
			{
				Global.LogEvent(GetType(), except, false, true, true);
			}

			base.OnMouseDown(e);
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			Invalidate();

			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			// Clears every hover flag so no sub-row or icon column stays highlighted after the
			// pointer leaves.
			if (p_Expanded)
			{
				foreach (VirtualLocation s in p_States)
				{
					s.FavoriteOrExpand = false;
					s.Hot = false;
				}
			}

			FavoriteOrExpand = false;
			Invalidate();

			base.OnMouseLeave(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			try
			{
				VirtualCategoryPanel owner = Owner as VirtualCategoryPanel;
				if (owner != null)
				{
					// Sub-row bands are measured from the unscrolled position; with scrollBounds.Y
					// 498 the first band covers 556 to 589 and the second 590 to 623.
					Rectangle scrollBounds = GetBounds(136);
					bool bHot = false;
					int state2Location = 58;

					if (p_Expanded)
					{
						foreach (VirtualLocation s in p_States)
						{
							if (e.X >= 70 && e.Y >= scrollBounds.Y + state2Location && e.Y < scrollBounds.Y + state2Location + 34)
							{
								bHot = true;
								s.Hot = true;
								// Inside a hot band, the icon column is the rightmost 80 pixels of
								// the owner width.
								s.FavoriteOrExpand = (e.X > (owner.Width - 80));
							}
							else
							{
								s.Hot = false;
								s.FavoriteOrExpand = false;
							}

							state2Location += 34;
						}

						if (bHot)
						{
							FavoriteOrExpand = false;
						}
						else
						{
							// With no hot sub-row, the header's icon column counts only above the
							// first sub-row band (Y below scrollBounds.Y + 58).
							FavoriteOrExpand = (e.X > (owner.Width - 80) && e.Y < scrollBounds.Y + 58);
						}
					}
					else
					{
						FavoriteOrExpand = (e.X > (owner.Width - 80));
					}
				}
			}
			catch (Exception except)
			{
				Global.LogEvent(GetType(), except, false, true, true);
			}

			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			try
			{
				if (e.Button.Equals(MouseButtons.Left))
				{
					VirtualCategoryPanel owner = Owner as VirtualCategoryPanel;
					if (owner != null)
					{
						// An icon-column click on a row whose name has no ", " (not a favorite
						// entry) either toggles expansion or, with state selection off, toggles
						// the country's "Fastest" favorite.
						if (p_FavoriteOrExpand && !p_Country.Name.Contains(", "))
						{
							if (Settings.Default.StateSelection)
							{
								UI frame = owner.Parent as VirtualUserControl as UI;
								Expanded = !p_Expanded;
								UpdateBounds();

								if (frame != null)
								{
									// AutoScrollPosition reads back as negative offsets, so this
									// is true when scrolled more than one client height down.
									// Assigning a positive point scrolls to that offset, with
									// window updates locked while bounds are recomputed.
									if (frame.AutoScrollPosition.Y < -frame.ClientSize.Height)
									{
										Global.LockWindow(frame);
										frame.AutoScrollPosition = new Point(0, frame.ClientSize.Height - 60);
										owner.UpdateBounds();
										frame.UpdateBounds(true);
										Global.LockWindow(null);
										owner.Invalidate(false, true);
									}
								}

								Invalidate();
							}
							else
							{
								VirtualLocation l = null;

								foreach (VirtualLocation s in owner.Favorites)
								{
									if (s.Country.State.Equals("Fastest") && s.Country.CountryCode.Equals(p_Country.CountryCode))
									{
										l = s;
										break;
									}
								}

								if (l != null)
								{
									owner.Favorites.Remove(l);
								}
								else if (!Country.Name.Equals("Fastest"))
								{
									// Builds a new favorite row from this CountryCode and the
									// "Fastest" label, then gives it the owner and fonts before
									// painting.
									l = new VirtualLocation(new Country(p_Country.CountryCode + "Fastest", "Fastest, " + p_Country.CountryCode, p_Country.CountryCode, "Fastest", Global.VPNFlags[p_Country.CountryCode]));
									owner.Favorites.Add(l);
									l.Owner = owner;
									l.UpdateFonts();
									l.Invalidate();
								}

								// The whole Favorites list is rewritten as (CountryCode, State)
								// tuples; Newtonsoft serializes each Tuple as an object with Item1
								// and Item2.
								var favoritesJson = new System.Collections.Generic.List<Tuple<string, string>>();

								foreach (VirtualLocation f in owner.Favorites)
								{
									favoritesJson.Add(new Tuple<string, string>(f.Country.CountryCode, f.Country.State));
								}

								var favoriteLocationsJson = JsonConvert.SerializeObject(favoritesJson);
								Settings.Default.Favorites = favoriteLocationsJson;
								Settings.Default.Save();
								Global.LogEvent(GetType(), string.Format("Favorite locations saved: {0}", favoritesJson.Count), false);

								Invalidate();
								owner.UpdateBounds();
							}
						}
						else if (Cursor.Position.Y >= p_MouseDownPoint.Y - 10 && Cursor.Position.Y <= p_MouseDownPoint.Y + 10)
						{
							if (p_Country.Name.Equals("Fastest"))
							{
								// A null selection stands for the "Fastest" choice, matching how
								// Draw places the check on the "Fastest" row.
								owner.SelectedLocation = null;
							}
							else if (p_Expanded)
							{
								bool bHotCheck = false;

								// Acts on the hot sub-row: its icon column toggles that state's
								// favorite, a "Fastest" state selects this country row, and any
								// other state selects the sub-row itself.
								foreach (VirtualLocation s in p_States)
								{
									if (s.Hot)
									{
										bHotCheck = true;

										if (s.FavoriteOrExpand)
										{
											VirtualLocation l = null;

											foreach (VirtualLocation s1 in owner.Favorites)
											{
												if (s1.Country.State.Equals(s.Country.State) && s1.Country.CountryCode.Equals(s.Country.CountryCode))
												{
													l = s1;
													break;
												}
											}

											if (l != null)
											{
												owner.Favorites.Remove(l);
											}
											else
											{
												l = new VirtualLocation(new Country(s.Country.CountryCode + s.Country.State, s.Country.State + ", " + s.Country.CountryCode, s.Country.CountryCode, s.Country.State, Global.VPNFlags[s.Country.CountryCode]));
												owner.Favorites.Add(l);
												l.Owner = owner;
												l.UpdateFonts();
												l.Invalidate();
											}

											var favoritesJson = new System.Collections.Generic.List<Tuple<string, string>>();

											foreach (VirtualLocation f in owner.Favorites)
											{
												favoritesJson.Add(new Tuple<string, string>(f.Country.CountryCode, f.Country.State));
											}

											var favoriteLocationsJson = JsonConvert.SerializeObject(favoritesJson);
											Settings.Default.Favorites = favoriteLocationsJson;
											Settings.Default.Save();
											Global.LogEvent(GetType(), string.Format("Favorite locations saved: {0}", favoritesJson.Count), false);

											Invalidate();
											owner.UpdateBounds();
										}
										else if (s.Country.State.Equals("Fastest"))
										{
											owner.SelectedLocation = this;
										}
										else
										{
											owner.SelectedLocation = s;
										}
									}
								}

								// A click on the header area of an expanded row, with no hot
								// sub-row, selects the country row.
								if (!bHotCheck)
								{
									owner.SelectedLocation = this;
								}
							}
							else if (p_Country.Name.Contains(", ") && p_FavoriteOrExpand)
							{
								VirtualLocation l = null;

								foreach (VirtualLocation s1 in owner.Favorites)
								{
									if (s1.Country.State.Equals(p_Country.State) && s1.Country.CountryCode.Equals(p_Country.CountryCode))
									{
										l = s1;
										break;
									}
								}

								if (l != null)
								{
									owner.Favorites.Remove(l);
								}
								else
								{
									l = new VirtualLocation(new Country(p_Country.CountryCode + p_Country.State, p_Country.State + ", " + p_Country.CountryCode, p_Country.CountryCode, p_Country.State, Global.VPNFlags[p_Country.CountryCode]));
									owner.Favorites.Add(l);
									l.Owner = owner;
									l.UpdateFonts();
									l.Invalidate();
								}

								var favoritesJson = new System.Collections.Generic.List<Tuple<string, string>>();

								foreach (VirtualLocation f in owner.Favorites)
								{
									favoritesJson.Add(new Tuple<string, string>(f.Country.CountryCode, f.Country.State));
								}

								var favoriteLocationsJson = JsonConvert.SerializeObject(favoritesJson);
								Settings.Default.Favorites = favoriteLocationsJson;
								Settings.Default.Save();
								Global.LogEvent(GetType(), string.Format("Favorite locations saved: {0}", favoritesJson.Count), false);
							}
							else
							{
								owner.SelectedLocation = this;
							}
						}
					}

					// Cleared after every left release, so the next click needs a fresh press.
					p_MouseDownPoint = new Point();
				}
			}
			catch (Exception except)
			{
				Global.LogEvent(GetType(), except, false, true, true);
			}

			base.OnMouseUp(e);
		}

		/// <summary>
		/// Replaces the three fonts with pixel-unit fonts from Global.InterBold. The fields are set
		/// directly, so neither font-changed event fires and no repaint is requested.
		/// </summary>
		public override void UpdateFonts()
		{
			try
			{
				var unit = GraphicsUnit.Pixel;
				byte charSet = 0;

				Font = new Font(Global.InterBold, 16, FontStyle.Bold, unit, charSet);
				p_StateFont = new Font(Global.InterBold, 16, FontStyle.Regular, unit, charSet);
				p_UnavailableFont = new Font(Global.InterBold, 12, FontStyle.Regular, unit, charSet);
			}
			catch (Exception e)
			{
				Global.LogEvent(GetType(), e, false, true, true);
			}
		}

		/// <summary>
		/// Gives each added state this row as Owner, so its Invalidate and input gates go through
		/// this row.
		/// </summary>
		private void p_States_ItemAdded(object sender, VirtualItemEventArgs e)
		{
			foreach (var s in e.Items)
			{
				VirtualLocation state = s as VirtualLocation;
				state.Owner = this;
			}

			OnStateAdded(e);
		}

		private void p_States_ItemRemoved(object sender, VirtualItemEventArgs e)
		{
			foreach (var s in e.Items)
			{
				VirtualLocation state = s as VirtualLocation;
				state.Owner = null;
			}

			OnStateRemoved(e);
		}

		/// <summary>
		/// Collapsed height is 68; expanded with states it adds 34 per state plus 10, so three
		/// states give 180. Run after Expanded changes.
		/// </summary>
		public void UpdateBounds()
		{
			Height = 68;

			if (p_Expanded && p_States.Count > 0)
			{
				foreach (var s in p_States)
				{
					VirtualLocation state = s as VirtualLocation;
					Height += 34;
				}

				Height += 10;
			}
		}

		/// <summary>
		/// Input is dropped while the owning panel is disabled, hidden or fully transparent (Alpha
		/// 0). Exceptions from the base handler are swallowed and reported as unhandled (false).
		/// </summary>
		internal override bool KeyDownProc(KeyEventArgs e)
		{
			bool result = false;

			try
			{
				if (Owner != null && Owner is VirtualPanel p && (!p.Enabled || !p.Visible || p.Alpha.Equals(0.00f)))
				{
					return false;
				}

				result = base.KeyDownProc(e);
			}
			catch
			{
				// Do nothing.
			}

			return result;
		}

		internal override bool KeyPressProc(KeyPressEventArgs e)
		{
			bool result = false;

			try
			{
				if (Owner != null && Owner is VirtualPanel p && (!p.Enabled || !p.Visible || p.Alpha.Equals(0.00f)))
				{
					return false;
				}

				result = base.KeyPressProc(e);
			}
			catch
			{
				// Do nothing.
			}

			return result;
		}

		internal override bool KeyUpProc(KeyEventArgs e)
		{
			bool result = false;

			try
			{
				if (Owner != null && Owner is VirtualPanel p && (!p.Enabled || !p.Visible || p.Alpha.Equals(0.00f)))
				{
					return false;
				}

				result = base.KeyUpProc(e);
			}
			catch
			{
				// Do nothing.
			}

			return result;
		}

		/// <summary>
		/// Same gate and exception handling as KeyDownProc, applied to clicks.
		/// </summary>
		internal override bool MouseClickProc(MouseEventArgs e)
		{
			bool result = false;

			try
			{
				if (Owner != null && Owner is VirtualPanel p && (!p.Enabled || !p.Visible || p.Alpha.Equals(0.00f)))
				{
					return false;
				}

				result = base.MouseClickProc(e);
			}
			catch
			{
				// Do nothing.
			}

			return result;
		}

		/// <summary>
		/// Same gate as KeyDownProc; a blocked press never reaches OnMouseDown, so p_MouseDownPoint
		/// is not recorded.
		/// </summary>
		internal override bool MouseDownProc(MouseEventArgs e)
		{
			bool result = false;

			try
			{
				if (Owner != null && Owner is VirtualPanel p && (!p.Enabled || !p.Visible || p.Alpha.Equals(0.00f)))
				{
					return false;
				}

				result = base.MouseDownProc(e);
			}
			catch
			{
				// Do nothing.
			}

			return result;
		}

		internal override bool MouseLeaveProc(MouseEventArgs e)
		{
			bool result = false;

			try
			{
				if (Owner != null && Owner is VirtualPanel p && (!p.Enabled || !p.Visible || p.Alpha.Equals(0.00f)))
				{
					return false;
				}

				result = base.MouseLeaveProc(e);
			}
			catch
			{
				// Do nothing.
			}

			return result;
		}

		/// <summary>
		/// Same gate as KeyDownProc; a blocked move leaves the Hot and FavoriteOrExpand flags as
		/// they were.
		/// </summary>
		internal override bool MouseMoveProc(MouseEventArgs e)
		{
			bool result = false;

			try
			{
				if (Owner != null && Owner is VirtualPanel p && (!p.Enabled || !p.Visible || p.Alpha.Equals(0.00f)))
				{
					return false;
				}

				result = base.MouseMoveProc(e);
			}
			catch
			{
				// Do nothing.
			}

			return result;
		}

		/// <summary>
		/// Same gate as KeyDownProc; a blocked release never reaches OnMouseUp, so no selection or
		/// favorite change happens.
		/// </summary>
		internal override bool MouseUpProc(MouseEventArgs e)
		{
			bool result = false;

			try
			{
				if (Owner != null && Owner is VirtualPanel p && (!p.Enabled || !p.Visible || p.Alpha.Equals(0.00f)))
				{
					return false;
				}

				result = base.MouseUpProc(e);
			}
			catch
			{
				// Do nothing.
			}

			return result;
		}

		internal override bool MouseWheelProc(MouseEventArgs e)
		{
			bool result = false;

			try
			{
				if (Owner != null && Owner is VirtualPanel p && (!p.Enabled || !p.Visible || p.Alpha.Equals(0.00f)))
				{
					return false;
				}

				result = base.MouseWheelProc(e);
			}
			catch
			{
				// Do nothing.
			}

			return result;
		}

		/// <summary>
		/// Raised by the Expanded setter only when the value actually changes; does nothing when no
		/// handler is attached.
		/// </summary>
		protected virtual void OnExpandedChanged(EventArgs e)
		{
			if (ExpandedChanged != null)
			{
				ExpandedChanged(this, e);
			}
		}

		/// <summary>
		/// Raised after each added state has been given this row as its Owner.
		/// </summary>
		protected virtual void OnStateAdded(VirtualItemEventArgs e)
		{
			if (StateAdded != null)
			{
				StateAdded(this, e);
			}
		}

		protected virtual void OnStateFontChanged(EventArgs e)
		{
			if (StateFontChanged != null)
			{
				StateFontChanged(this, e);
			}
		}

		/// <summary>
		/// Raised after each removed state's Owner has been cleared.
		/// </summary>
		protected virtual void OnStateRemoved(VirtualItemEventArgs e)
		{
			if (StateRemoved != null)
			{
				StateRemoved(this, e);
			}
		}

		protected virtual void OnUnavailableFontChanged(EventArgs e)
		{
			if (UnavailableFontChanged != null)
			{
				UnavailableFontChanged(this, e);
			}
		}
	}
}
