/*
 * Builds the print-preferences window's on-screen layout preview and keeps the printing-shortcut
 * controls in step with the main controls. adjustLayoutGrids is the central redraw step. It
 * orients the page border, sizes the overlay grids and shows exactly one of the booklet, N-up,
 * paper or envelope previews, then draws any poster preview and refreshes the summary. The
 * orientation, N-up, border and resolution handlers change control state and then either call
 * adjustLayoutGrids or restyle the existing preview. adjustNUpGrid rebuilds the N-up grid, and
 * MarkFrameNo numbers its cells through GetFrameNo. The XML helpers at the end map an option in a
 * print-ticket feature node to its position in the capabilities document held in xlCaps.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Linq;
using System.Security.Principal;
using System.Xml.Linq;
using System.Collections;
using IXVEVO.PrinterExtension;
using IXVEVO.PrinterExtension.Types;


namespace PrinterExtensionDesktop
{
	/// <summary>
	/// Interaction logic for DesktopPrintPreference.xaml
	/// </summary>
	public partial class DesktopPrintPreference : System.Windows.Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Adjust layout settings if portrait/landscape has been changed
		/// </summary>
		private void adjustLayoutGrids()
		{
			double temp;

			// Width and height are swapped whenever the border's shape disagrees with the chosen
			// orientation, so repeated calls never swap twice. For example, a 200x280 border in
			// landscape becomes 280x200, and calling again leaves it alone.
			if ((!IsPortraitLayout() && boundingBorder.Width < boundingBorder.Height) || (IsPortraitLayout() && boundingBorder.Width > boundingBorder.Height))
			{
				temp = boundingBorder.Width;
				boundingBorder.Width = boundingBorder.Height;
				boundingBorder.Height = temp;
			}

            // 2-sided booklet setting
            if (chkPrintOnBothSides.IsChecked == true)
            {
                // Spiral-binding guides appear only for two-sided printing with the first
                // booklet-layout entry selected.
                if (cboBookletLayout.SelectedIndex == 0)
                {
                    // The spiral grid depends on flip-up and orientation together. Portrait
                    // without flip shows the horizontal spiral, and landscape without flip shows
                    // the vertical one. Turning flip on reverses both cases.
                    if (chkFlipPagesUp.IsChecked == false)
                    {
                        if (!IsPortraitLayout())
                        {
                            spiralHGrid.Visibility = System.Windows.Visibility.Hidden;
                            spiralVGrid.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            spiralHGrid.Visibility = System.Windows.Visibility.Visible;
                            spiralVGrid.Visibility = System.Windows.Visibility.Hidden;
                        }
                    }
                    else
                    {
                        if (!IsPortraitLayout())
                        {
                            spiralHGrid.Visibility = System.Windows.Visibility.Visible;
                            spiralVGrid.Visibility = System.Windows.Visibility.Hidden;
                        }
                        else
                        {
                            spiralHGrid.Visibility = System.Windows.Visibility.Hidden;
                            spiralVGrid.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
                else
                {
                    // Any other booklet-layout entry, or one-sided printing, hides both spiral
                    // grids.
                    spiralHGrid.Visibility = System.Windows.Visibility.Hidden;
                    spiralVGrid.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            else
            {
                spiralHGrid.Visibility = System.Windows.Visibility.Hidden;
                spiralVGrid.Visibility = System.Windows.Visibility.Hidden;
            }

            // The booklet preview covers the whole border, while the N-up and envelope grids sit
            // inside it.
            bookletGrid.Width = boundingBorder.Width;
            bookletGrid.Height = boundingBorder.Height;

            // The N-up and envelope grids are 20 units smaller than the border in each direction.
            // For example, a 280x200 border gives 260x180 grids.
            NUpGrid.Width = envelopeGrid.Width = boundingBorder.Width - 20;
            NUpGrid.Height = envelopeGrid.Height = boundingBorder.Height - 20;

            // The clip is applied only after the grids have taken their new sizes.
            applyClip();

      // The description pane starts 25 units below the midpoint of the page and border heights.
      // For example, a page height of 400 and a border height of 280 give a top margin of 365.
      descPane.Margin = new System.Windows.Thickness(0, (pageGrid.Height + boundingBorder.Height) / 2+25, 0, 0);
      // The booklet preview takes priority. If no booklet layout applies, the N-up grid is shown
      // when more than one page fits per sheet. Otherwise a single paper or envelope preview is
      // shown with the watermark rectangle.
      if ((cboBookletLayout != null) && (cboBookletLayout.SelectedItem != null))
      {
          ComboBoxItem bookletLayout = cboBookletLayout.SelectedItem as ComboBoxItem;
          // Only the tags "Booklet" and "JapaneseBooklet" count as booklet layouts, and every
          // other tag falls through to the N-up and plain checks.
          if ((bookletLayout != null) && ((bookletLayout.Tag.ToString() == "Booklet") || (bookletLayout.Tag.ToString() == "JapaneseBooklet")))
          {
              bookletGrid.Visibility = System.Windows.Visibility.Visible;
              // The booklet grid is made visible before its dividing line and labels are
              // positioned. All other previews and the watermark rectangle are then hidden.
              adjustBookletGrid();
              NUpGrid.Visibility = paperGrid.Visibility = envelopeGrid.Visibility = wmRect.Visibility = System.Windows.Visibility.Hidden;
          }
          else
          {
              bookletGrid.Visibility = System.Windows.Visibility.Hidden;
              // The N-up combo's selected item is cast to IPrintSchemaNUpOption, so its items must
              // be N-up options. adjustNUpGrid rebuilds the grid only after it becomes visible.
              if ((cboDocumentNUp != null) && (cboDocumentNUp.SelectedItem != null) && (((IPrintSchemaNUpOption)cboDocumentNUp.SelectedItem).PagesPerSheet > 1))
              {
                  NUpGrid.Visibility = System.Windows.Visibility.Visible;
                  paperGrid.Visibility = envelopeGrid.Visibility = wmRect.Visibility = System.Windows.Visibility.Hidden;
                  adjustNUpGrid();
              }
              else
              {
                  NUpGrid.Visibility = System.Windows.Visibility.Hidden;
                  // The combo's selected index is used directly as an index into the feature's
                  // options, so both lists must be in the same order and a selection must exist.
                  IPrintSchemaPageMediaSizeOption pageMediaSizeOption = (IPrintSchemaPageMediaSizeOption)PageMediaSizeFeature.Options[cboPageMediaSize.SelectedIndex];
                  wmRect.Visibility = System.Windows.Visibility.Visible;
                  // An envelope size swaps the plain paper outline for the envelope outline. The
                  // watermark rectangle stays visible in either case.
                  if (IsEnvelopeSize(pageMediaSizeOption))
                  {
                      paperGrid.Visibility = System.Windows.Visibility.Hidden;
                      envelopeGrid.Visibility = System.Windows.Visibility.Visible;
                  }
                  else
                  {
                      paperGrid.Visibility = System.Windows.Visibility.Visible;
                      envelopeGrid.Visibility = System.Windows.Visibility.Hidden;
                  }
              }
          }
      }
      else
      {
          // With no booklet selection the method takes the same N-up, paper or envelope path as a
          // non-booklet layout.
          bookletGrid.Visibility = System.Windows.Visibility.Hidden;
          if ((cboDocumentNUp != null) && (cboDocumentNUp.SelectedItem != null) && (((IPrintSchemaNUpOption)cboDocumentNUp.SelectedItem).PagesPerSheet > 1))
          {
              NUpGrid.Visibility = System.Windows.Visibility.Visible;
              paperGrid.Visibility = envelopeGrid.Visibility = wmRect.Visibility = System.Windows.Visibility.Hidden;
              adjustNUpGrid();
          }
          else
          {
              NUpGrid.Visibility = System.Windows.Visibility.Hidden;
              IPrintSchemaPageMediaSizeOption pageMediaSizeOption = (IPrintSchemaPageMediaSizeOption)PageMediaSizeFeature.Options[cboPageMediaSize.SelectedIndex];
              wmRect.Visibility = System.Windows.Visibility.Visible;
              if (IsEnvelopeSize(pageMediaSizeOption))
              {
                  paperGrid.Visibility = System.Windows.Visibility.Hidden;
                  envelopeGrid.Visibility = System.Windows.Visibility.Visible;
              }
              else
              {
                  paperGrid.Visibility = System.Windows.Visibility.Visible;
                  envelopeGrid.Visibility = System.Windows.Visibility.Hidden;
              }          
          }
      }

      // The poster preview is drawn last, over whichever preview was chosen above.
      if (cboPagePoster.SelectedIndex > 0)
          displayPoster();

      // The summary is refreshed only after all preview state is final.
      UpdateSummary();
        }

        /// <summary>
        /// Handle the click event of Landscape RadioButton
        /// </summary>
        private void rdoLandscape_Checked(object sender, RoutedEventArgs e)
        {
            // In landscape the envelope outline is centred, while portrait aligns it to the left.
            envelopeGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

            // When a booklet layout other than the first entry is selected, flip-up is tied to
            // orientation: landscape checks it and portrait clears it.
            if (cboBookletLayout.SelectedIndex > 0)
                chkFlipPagesUp.IsChecked = true;

            adjustLayoutGrids();
        }

        /// <summary>
        /// Handle the click event of Portrait RadioButton
        /// </summary>
        private void rdoPortrait_Checked(object sender, RoutedEventArgs e)
        {
            envelopeGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            if (cboBookletLayout.SelectedIndex > 0)
                chkFlipPagesUp.IsChecked = false;

            adjustLayoutGrids();
        }

        /// <summary>
        /// Add Frame No to subgrids in NUp area
        /// </summary>
        private void MarkFrameNo(double fontSizeBase)
        {
            // Frame numbers are TextBlocks placed directly in NUpGrid after the rows*cols cell
            // grids. Existing labels are renumbered in place, and a full set is created only when
            // none exists yet.
            int rows = NUpGrid.RowDefinitions.Count;
            int cols = NUpGrid.ColumnDefinitions.Count;

            // A 1x1 grid needs no numbering.
            if (rows == 1 && cols == 1) return;

            TextBlock label;

            int frameId;
            bool addNew = true;

            // Scanning starts past the cell grids, which adjustNUpGrid always adds first, so only
            // later children can be labels.
            for (int i = NUpGrid.RowDefinitions.Count * NUpGrid.ColumnDefinitions.Count; i < NUpGrid.Children.Count; i++)
            {
                if (NUpGrid.Children[i].GetType().Name == "TextBlock")
                {
                    int r = Grid.GetRow(NUpGrid.Children[i]);
                    int c = Grid.GetColumn(NUpGrid.Children[i]);
                    frameId = GetFrameNo(r, c, rows, cols);

                    TextBlock existingLabel = NUpGrid.Children[i] as TextBlock;

                    if (existingLabel != null)
                    {
                        existingLabel.Text = frameId.ToString();
                    }

                    // Finding any label means the set already exists, so no new labels are added.
                    // This lets a change of presentation direction renumber the cells without
                    // rebuilding them.
                    addNew = false;
                }
            }

            if (addNew)
            {
                for (uint r = 0; r < rows; r++)
                {
                    for (uint c = 0; c < cols; c++)
                    {
                        label = new TextBlock();
                        label.HorizontalAlignment = HorizontalAlignment.Center;
                        label.VerticalAlignment = VerticalAlignment.Center;
                        label.Foreground = System.Windows.Media.Brushes.Blue;
                        label.FontSize = fontSizeBase;

                        // Labels are bold only for grids with fewer than four rows, where the
                        // cells are larger.
                        if (rows < 4)
                            label.FontWeight = FontWeights.Bold;

                        frameId = GetFrameNo((int)r, (int)c, rows, cols);
                        label.Text = frameId.ToString();
                        Grid.SetColumn(label, (int)c);
                        Grid.SetRow(label, (int)r);
                        NUpGrid.Children.Add(label);
                    }
                }
            }
        }

        ///
        /// Get frame id based on jot presentation direction selected
        ///
        private int GetFrameNo(int row, int col, int rows, int cols)
        {
            // Without a direction choice the frames are numbered row by row, left to right from
            // the top, starting at 1. For example, in a 2x3 grid the cell at row 1, column 0 is
            // frame 4.
            if (cboJobPresentationDirection == null)
                return row * cols + col + 1;

            if (cboJobPresentationDirection.SelectedItem == null) return row * cols + col + 1;

            string directionName = ((IPrintSchemaOption)cboJobPresentationDirection.SelectedItem).Name;

            // Each case maps a cell to its position in the chosen reading order. The examples
            // below use a 2x3 grid (rows=2, cols=3).
            switch (directionName)
            {
                case "RightBottom":
                    return row * cols + col + 1;
                case "BottomRight":
                    // Column by column, top to bottom within each column: cell (0,1) is 0+1*2+1=3.
                    return row + col * rows + 1;
                case "LeftBottom":
                    // Row by row from the top, right to left within each row: cell (0,0) is
                    // 0+3-0=3 and cell (0,2) is 1.
                    return row * cols + cols - col;
                case "BottomLeft":
                    // Columns taken from the right, top to bottom within each column: cell (1,2)
                    // is 1+0*2+1=2.
                    return row + (cols - col - 1) * rows + 1;
                case "RightTop":
                    // Rows taken from the bottom, left to right within each row: cell (1,0) is
                    // 0*3+0+1=1.
                    return (rows - row - 1) * cols + col + 1;
                case "TopRight":
                    // Columns taken from the left, bottom to top within each column: cell (1,0) is
                    // 1 and cell (0,0) is 2.
                    return rows - row + col * rows;
                case "LeftTop":
                    // Rows taken from the bottom, right to left within each row: cell (1,2) is
                    // 1*3-2=1 and cell (0,2) is 4.
                    return (rows - row) * cols - col;
                case "TopLeft":
                    // Columns taken from the right, bottom to top within each column: cell (1,2)
                    // is 1 and cell (1,1) is 3.
                    return rows - row + (cols - col - 1) * rows;

                default:
                    return row * cols + col + 1;
            }
        }

        /// <summary>
        /// Adjust preview of booklet layout according to portrait/landscape setting.
        /// </summary>
        private void adjustBookletGrid()
        {
            // Portrait splits the booklet preview with a horizontal dashed line at half height and
            // labels the top and bottom halves. Landscape uses a vertical line at half width with
            // left and right labels. The unused line, labels and watermarks are hidden.
            if (IsPortraitLayout())
            {
                dashBookletHorizontal.X1 = 0;
                dashBookletHorizontal.X2 = bookletGrid.Width;
                dashBookletHorizontal.Y1 = dashBookletHorizontal.Y2 = bookletGrid.Height / 2;
                dashBookletHorizontal.Visibility = txtBookletUp.Visibility = txtBookletDown.Visibility = wmBookletUp.Visibility = wmBookletDown.Visibility = System.Windows.Visibility.Visible;

                if ((cboBookletLayout != null) && (cboBookletLayout.SelectedItem != null))
                {
                    ComboBoxItem bookletLayout = cboBookletLayout.SelectedItem as ComboBoxItem;
                    if (bookletLayout != null)
                    {
                        // "Booklet" puts A first (top) and B second. "JapaneseBooklet" reverses
                        // the order. Any other tag leaves the previous label text unchanged.
                        if (bookletLayout.Tag.ToString() == "Booklet")
                        {
                            txtBookletUp.Text = "A";
                            txtBookletDown.Text = "B";
                        }
                        else if (bookletLayout.Tag.ToString() == "JapaneseBooklet")
                        {
                            txtBookletUp.Text = "B";
                            txtBookletDown.Text = "A";
                        }
                    }
                }

                dashBookletVertical.Visibility = txtBookletLeft.Visibility = txtBookletRight.Visibility = wmBookletLeft.Visibility = wmBookletRight.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                // The vertical line runs the full height at the horizontal centre. For example, a
                // width of 280 puts it at x=140.
                dashBookletVertical.X1 = dashBookletVertical.X2 = bookletGrid.Width / 2;
                dashBookletVertical.Y1 = 0;
                dashBookletVertical.Y2 = bookletGrid.Height;
                dashBookletVertical.Visibility = txtBookletLeft.Visibility = txtBookletRight.Visibility = wmBookletLeft.Visibility = wmBookletRight.Visibility = System.Windows.Visibility.Visible;

                if ((cboBookletLayout != null) && (cboBookletLayout.SelectedItem != null))
                {
                    ComboBoxItem bookletLayout = cboBookletLayout.SelectedItem as ComboBoxItem;
                    if (bookletLayout != null)
                    {
                        if (bookletLayout.Tag.ToString() == "Booklet")
                        {
                            txtBookletLeft.Text = "A";
                            txtBookletRight.Text = "B";
                        }
                        else if (bookletLayout.Tag.ToString() == "JapaneseBooklet")
                        {
                            txtBookletLeft.Text = "B";
                            txtBookletRight.Text = "A";
                        }
                    }
                }

                dashBookletHorizontal.Visibility = txtBookletUp.Visibility = txtBookletDown.Visibility = wmBookletUp.Visibility = wmBookletDown.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Adjust preview of NUp layout according to portrait/landscape setting.
        /// </summary>
        private void adjustNUpGrid()
        {
            // Nothing is rebuilt without an N-up selection, so the previous grid stays as it was.
            if (cboDocumentNUp == null || cboDocumentNUp.SelectedItem == null) return;

            // scaleBase shrinks the label font as more pages share a sheet. NUpGrid.Tag records a
            // separate per-layout factor for each supported count.
            double scaleBase = 1.0;
            double fontSizeBase = 100.0;
            IPrintSchemaNUpOption pagesPerSheetOption = (IPrintSchemaNUpOption)cboDocumentNUp.SelectedItem;
            uint rows=1, cols=1;

            // Counts 2, 6 and 8 are laid out tall in portrait and wide in landscape. Square counts
            // use equal rows and columns.
            switch (pagesPerSheetOption.PagesPerSheet)
            {
                case 1:
                    rows = cols = 1; NUpGrid.Tag = 1.0; break;
                case 2:

                    scaleBase = 1.2;
                    if (IsPortraitLayout())
                    {
                        rows = 2; cols = 1;
                    }
                    else
                    {
                        rows = 1; cols = 2;
                    }
                    NUpGrid.Tag = 1.64; break;
                case 4:
                    scaleBase = 1.4;
                    rows = cols = 2; NUpGrid.Tag = 2.4; break;
                case 6:
                    scaleBase = 2.0;
                    if (IsPortraitLayout())
                    {
                        rows = 3; cols = 2;
                    }
                    else
                    {
                        rows = 2; cols = 3;
                    }
                    NUpGrid.Tag = 3.0; break;
                case 8:
                    scaleBase = 2.2;
                    if (IsPortraitLayout())
                    {
                        rows = 4; cols = 2;
                    }
                    else
                    {
                        rows = 2; cols = 4;
                    }
                    NUpGrid.Tag = 3.45; break;
                case 9:

                    scaleBase = 2.45;
                    rows = cols = 3; NUpGrid.Tag = 3.8; break;
                case 16:
                    scaleBase = 4.0;
                    rows = cols = 4; NUpGrid.Tag = 4.9; break;
                case 25:
                    scaleBase = 4.5;
                    rows = cols = 5; NUpGrid.Tag = 6.1; break;
                // Counts 3, 5 and 7, like any unlisted count, keep a 1x1 grid, a scaleBase of 1
                // and the existing Tag. MarkFrameNo then adds no labels.
                case 3:
                    break;
                case 5:
                    break;
                case 7:
                    break;
            }

            // Clearing the children removes the old frame labels too, so MarkFrameNo always
            // creates a fresh set after a rebuild.
            NUpGrid.Children.Clear();
            NUpGrid.RowDefinitions.Clear();
            NUpGrid.ColumnDefinitions.Clear();

            for (uint r = 0; r < rows; r++)
            {
                RowDefinition rowDef = new RowDefinition();
                NUpGrid.RowDefinitions.Add(rowDef);
            }

            for (uint c = 0; c < cols; c++)
            {
                ColumnDefinition columnDef = new ColumnDefinition();
                NUpGrid.ColumnDefinitions.Add(columnDef);
            }
            // Cell borders are black when the borders box is checked and light grey otherwise,
            // matching the border check-box handlers.
            System.Windows.Media.SolidColorBrush borderBrush = (chkNUpBorders != null && chkNUpBorders.IsChecked == true) ? System.Windows.Media.Brushes.Black : System.Windows.Media.Brushes.LightGray;

            // The font scales with the border-to-page height ratio. For example, a border height
            // of 300, a page height of 400 and 4-up (scale 1.4) give 100*300/(400*1.4) ≈ 53.6.
            fontSizeBase = fontSizeBase * boundingBorder.Height / (pageGrid.Height * scaleBase);
            for (uint r = 0; r < rows; r++)
            {
                for (uint c = 0; c < cols; c++)
                {
                    Grid subgrid = new Grid();
                    Grid.SetRow(subgrid, (int)r);
                    Grid.SetColumn(subgrid, (int)c);
                    NUpGrid.Children.Add(subgrid);

                    // Child 0 of each cell is a fill rectangle with an identity scale transform
                    // inside a group, so the scale can later be changed without replacing the
                    // transform.
                    Rectangle rectangle = new Rectangle();
                    rectangle.Margin = new System.Windows.Thickness(3, 3, 3, 3);
                    rectangle.Fill = new VisualBrush();
                    TransformGroup transformGroup = new TransformGroup();  //  UPD for scaling.
                    ScaleTransform scaleTransform = new ScaleTransform();
                    scaleTransform.ScaleX = scaleTransform.ScaleY = 1.0;
                    transformGroup.Children.Add(scaleTransform);
                    rectangle.RenderTransform = transformGroup;
                    subgrid.Children.Add(rectangle);

                    // frame border

                    rectangle = new Rectangle();
                    // Child 1 of each cell is the border rectangle. The border check-box handlers
                    // find it by this position.
                    rectangle.Stroke = borderBrush;
                    rectangle.Margin = new System.Windows.Thickness(3, 3, 3, 3);
                    rectangle.Tag = "Border";
                    subgrid.Children.Add(rectangle);

                    // Cells are clipped once they have a real size after layout, so the clip is
                    // set from the Loaded event.
                    subgrid.Loaded += new RoutedEventHandler(subgrid_Loaded);
                }
            }

            // gridsToLoad starts at the cell count, and each cell's Loaded handler counts it down.
            gridsToLoad = (int)(rows * cols);
            MarkFrameNo(fontSizeBase);
        }

        void subgrid_Loaded(object sender, RoutedEventArgs e)
        {
            Grid g = sender as Grid;

            if (g != null)
            {
                // The clip is set at most once and only for a cell with a non-zero laid-out size,
                // so a cell loaded before layout stays unclipped.
                if (g.Clip == null && g.ActualHeight > 0 && g.ActualWidth > 0)
                {
                    System.Windows.Media.RectangleGeometry rectangle_fill_clip = new System.Windows.Media.RectangleGeometry();
                    // The clip is inset by the same 3-unit margin as the rectangles. For example,
                    // a 100x80 cell is clipped to (3,3,94,74).
                    rectangle_fill_clip.Rect = new System.Windows.Rect(3, 3, g.ActualWidth - 6, g.ActualHeight - 6);
                    g.Clip = rectangle_fill_clip;
                }
            }

            // The counter drops on every Loaded event, whether or not a clip was set.
            gridsToLoad--;
        }

        #region Comboboxes event handler
        /// <summary>
        /// Handle the SelectionChanged event of ComboBox DocumentNUp.
        /// </summary>
        private void cboDocumentNUp_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Sync the changes to the Printing Shortcuts box
            // Copies the choice to a helper combo so it can be compared with the shortcut's
            // entries.
            cboDummyNup.SelectedIndex = cboDocumentNUp.SelectedIndex;
            // The main choice is copied into a helper combo so CompareComboboxItems can find the
            // matching entry among the shortcut's choices.
            int index = CompareComboboxItems(cboSCDocumentNUp, cboDummyNup);

            // A result equal to the item count is treated as no match, and the first entry in the
            // shortcuts list is selected instead.
            if (index == cboSCDocumentNUp.Items.Count && cboSCDocumentNUp.Items.Count != 0)
            {
                listPrintingShortcuts.SelectedIndex = 0;
            }
            else
            {
                cboSCDocumentNUp.SelectedIndex = index;
            }

            // Index 0 turns off the N-up extras: borders are cleared and disabled, and the
            // presentation direction and booklet layout are reset and greyed out. The preview grid
            // is emptied.
            if (cboDocumentNUp.SelectedIndex == 0)
            {
                chkNUpBorders.IsChecked = false;
                chkNUpBorders.IsEnabled = false;
                chkNUpBorders.Foreground = System.Windows.Media.Brushes.Gray;

                cboJobPresentationDirection.SelectedIndex = 0;
                cboBookletLayout.SelectedIndex = 0;
                cboJobPresentationDirection.IsEnabled = false;
                txtNUpLayout.IsEnabled = false;
                txtNUpLayout.Foreground = System.Windows.Media.Brushes.Gray;
                cboJobPresentationDirection.Foreground = System.Windows.Media.Brushes.Gray;

                NUpGrid.Children.Clear();
            }
            else
            {
                // Choosing a multi-page layout resets any poster choice.
                if (cboPagePoster != null)
                    cboPagePoster.SelectedIndex = 0;

                if ((cboBookletLayout != null) && (cboBookletLayout.SelectedItem != null))
                {
                    ComboBoxItem bookletLayout = cboBookletLayout.SelectedItem as ComboBoxItem;
                    if (bookletLayout != null && ((bookletLayout.Tag.ToString() == "Booklet") || bookletLayout.Tag.ToString() == "JapaneseBooklet"))
                    {
                        // Detaching the handler around the reset lets the booklet combo return to
                        // index 0 without running cboBookletLayout_SelectionChanged.
                        cboBookletLayout.SelectionChanged -= cboBookletLayout_SelectionChanged;
                        cboBookletLayout.SelectedIndex = 0;
                        cboBookletLayout.SelectionChanged += cboBookletLayout_SelectionChanged;
                    }
                    // Flip-up and the N-up controls are enabled here only when no booklet layout
                    // is chosen and the printer queue is not shared.
                    if ((cboBookletLayout.SelectedIndex <= 0) && (!IsSharedPrinter(PrinterQueue)))
                    {
                        chkFlipPagesUp.IsEnabled = true;
                        chkFlipPagesUp.Foreground = System.Windows.Media.Brushes.Black;
                        cboDocumentNUp.IsEnabled = true;
                        lblPagesPerSheet.IsEnabled = true;
                    }
                }
                // Flip-up is enabled only for two-sided printing.
                if (chkPrintOnBothSides.IsChecked == false && cboDocumentNUp.SelectedIndex >= 0)
                {
                    chkFlipPagesUp.Foreground = System.Windows.Media.Brushes.Gray;
                    chkFlipPagesUp.IsEnabled = false;
                }
                else
                {
                    chkFlipPagesUp.IsEnabled = true;
                    chkFlipPagesUp.Foreground = System.Windows.Media.Brushes.Black;
                }

                txtNUpLayout.IsEnabled = true;
                txtNUpLayout.Foreground = System.Windows.Media.Brushes.Black;
                cboJobPresentationDirection.Foreground = System.Windows.Media.Brushes.Black;
                chkNUpBorders.IsEnabled = true;
                chkNUpBorders.Foreground = System.Windows.Media.Brushes.Black;

                cboJobPresentationDirection.IsEnabled = true;
            }

            cboJobPresentationDirection.Visibility = System.Windows.Visibility.Visible;
            cbo2UpLayout.Visibility = System.Windows.Visibility.Hidden;

            // The layout label is loaded from the string resources, and a colon is appended.
            txtNUpLayout.Content = GPDStrings.LoadString(true, "IDS_PAGESPERSHEET_LAYOUT");
            txtNUpLayout.Content += ":";

            // The preview is redrawn only after all enable and reset changes, so it reflects the
            // final state.
            adjustLayoutGrids();

            // The shortcut combo is set to the main index again at the end, overriding the result
            // of the match above.
            cboSCDocumentNUp.SelectedIndex = cboDocumentNUp.SelectedIndex;
        }
        #endregion

        private void Window_Activated_1(object sender, EventArgs e)
        {
            // Activating the window gives it keyboard focus as well.
            this.Focus();
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            // When the window is loaded, for now, make that the foreground window            
            WindowState = WindowState.Normal;
            // The window is restored from a minimised or maximised state and brought to the front,
            // then Topmost is cleared so it does not stay above other windows.
            Activate();
            Topmost = false;
        }

        #region Borders Check Box event handler
        /// <summary>
        /// Handle the ckecked event of Borders CheckBox
        /// </summary>
        private void chkNUpBorders_Checked(object sender, RoutedEventArgs e)
        {
            // Sync the changes to the Printing Shortcuts box 
            cboNupBorders.SelectedIndex = 1;

            if (NUpGrid != null)
            {
                foreach (var elem in NUpGrid.Children)
                {
                    if (elem.GetType().Name == "Grid")
                    {
                        Grid grid = elem as Grid;
                        if (grid != null)
                        {
                            // Each cell grid holds its border rectangle at position 1, as
                            // adjustNUpGrid builds it, and the TextBlock labels are skipped by the
                            // type check.
                            Rectangle rectElem = grid.Children[1] as Rectangle;
                            if (rectElem != null)
                                rectElem.Stroke = System.Windows.Media.Brushes.Black;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handle the Unckecked event of Borders CheckBox
        /// </summary>
        private void chkNUpBorders_Unchecked(object sender, RoutedEventArgs e)
        {
            // Sync the changes to the Printing Shortcuts box 
            cboNupBorders.SelectedIndex = 0;

            if (NUpGrid != null)
            {
                foreach (var elem in NUpGrid.Children)
                {
                    if (elem.GetType().Name == "Grid")
                    {
                        Grid grid = elem as Grid;
                        if (grid != null)
                        {
                            // Unchecking returns every cell border to the light grey used when
                            // borders are off.
                            Rectangle rectElem = grid.Children[1] as Rectangle;
                            if (rectElem != null)
                                rectElem.Stroke = System.Windows.Media.Brushes.LightGray;
                        }
                    }
                }
            }
        }
        #endregion

        #region Max dpi event Handler
        private void chkMaxdpi_Checked(object sender, RoutedEventArgs e)
        {
            // Sync the changes to the Printing Shortcuts box
            cboDummyMaxdpi.SelectedIndex = 1;
            // While maximum dpi is checked, both resolution combos are locked.
            cboResolution.IsEnabled = false;
            cboSCResolution.IsEnabled = false;
        }

        private void chkMaxdpi_Unchecked(object sender, RoutedEventArgs e)
        {
            // Sync the changes to the Printing Shortcuts box
            cboDummyMaxdpi.SelectedIndex = 0;
            // Unchecking maximum dpi unlocks both resolution combos.
            cboResolution.IsEnabled = true;
            cboSCResolution.IsEnabled = true;
        }
        #endregion

        #region Not_Used_From_V4
        private void RadioButton_Checked_1(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        /// ************************************************************************
        /// * PowerShell Capabilities Helper Functions
        /// ************************************************************************
        private string getScoredPropertyValue(XElement node, string propertyName)
        {
            // The first ScoredProperty child whose name attribute equals propertyName supplies the
            // value. If none matches, the result is null.
            IEnumerable<XElement> scoredPropertyElements = node.Elements(psf + "ScoredProperty");

            foreach (XElement scoredPropertyElement in scoredPropertyElements)
            {
                if (scoredPropertyElement.Attribute("name").Value==propertyName)
                {
                    return scoredPropertyElement.Value;
                }
            }

            return null;     // could not find scoredproperty
        }

        /// <summary>
        /// Get index of feature option comparing each Options value
        /// </summary>
        /// <param name="featureNode"></param>
        /// <returns></returns>
        private int getOptionIndex(XElement featureNode)
        {
            // get the feature name
            string featureName = featureNode.Attribute("name").Value;

            // Get to the feature node
            IEnumerable<XElement> featureElements = from c in xlCaps.Elements(psf + "Feature") where c.Attribute("name").Value == featureName select c;


            // The feature with the same name is looked up in xlCaps, and the index of the ticket
            // option within it is returned. When nothing matches, the result is 0. Only the first
            // feature with that name is examined, because each branch returns inside its first
            // pass.
            if (featureElements != null)
            {

                // Check if we are dealing with a scoredproperty feature
                if (featureName == getQName("PagePoster", psk) || featureName == getQName("DocumentNUp", psk))
                {
                    // Check if we are dealing with each feature option
                    foreach (var featureElement in featureElements)
                    {
                        // Get all options
                        IEnumerable<XElement> elements = featureElement.Elements(psf + "Option");

                        // Check the options for scoredproperty feature with default option
                        for (int i = 0; i < elements.Count(); i++)
                        {
                            // An option without a ScoredProperty stops the search, and the default
                            // index 0 is returned.
                            if (elements.ElementAt(i).Element(psf + "ScoredProperty") == null)
                            {
                                return 0;
                            }

                            // Only the first ScoredProperty value is compared. For example, if the
                            // third option's value equals the ticket's, the result is 2.
                            if (elements.ElementAt(i).Element(psf + "ScoredProperty").Value == featureNode.Element(psf + "Option").Element(psf + "ScoredProperty").Value)
                            {
                                return i;
                            }

                        }

                        return 0;
                    }
                }

                else if (featureName == getQName("PageMediaSize", psk))
                {
                    // Check if we are dealing with each feature option
                    foreach (var featureElement in featureElements)
                    {
                        // Get all options
                        IEnumerable<XElement> elements = featureElement.Elements(psf + "Option");

                        // Check the options for scoredproperty feature with default option
                        for (int i = 0; i < elements.Count(); i++)
                        {
                            // Media sizes match on both width and height. Two options that agree
                            // on width but differ in height do not match.
                            if (getScoredPropertyValue(elements.ElementAt(i), getQName("MediaSizeWidth", psk)) == getScoredPropertyValue(featureNode.Element(psf + "Option"), getQName("MediaSizeWidth", psk)) && getScoredPropertyValue(elements.ElementAt(i), getQName("MediaSizeHeight", psk)) == getScoredPropertyValue(featureNode.Element(psf + "Option"), getQName("MediaSizeHeight", psk)))
                            {
                                return i;
                            }

                        }

                        return 0;
                    }
                }
                else
                {
                    // Check if we are dealing with each feature option
                    foreach (var featureElement in featureElements)
                    {
                        // Get all options
                        IEnumerable<XElement> elements = featureElement.Elements(psf + "Option");

                        // Check the options for the scoredproperty feature with default option
                        for (int i = 0; i < elements.Count(); i++)
                        {
                            // For other features an option without a name attribute gives -1,
                            // which sets this case apart from the 0 returned for no match.
                            if (elements.ElementAt(i).Attribute("name") == null)
                            {
                                return -1;
                            }

                            // The option name is compared as a whole string, so it must match
                            // exactly, including any prefix.
                            if (elements.ElementAt(i).Attribute("name").Value == featureNode.Element(psf + "Option").Attribute("name").Value)
                            {
                                return i;
                            }

                        }

                        return 0;
                    }

                }
                return 0;
            }

            return 0;
        }

    }
}
