/*
 * Resizes user-chosen images and writes each one as a JPEG copy beside the original. The browse
 * handler stores the chosen paths in files. The convert handler queues Convert on the dispatcher.
 * Convert works out a target box for each file, from either the pixel boxes or a percentage. It
 * then hands that box to ResizeAndSave, which scales the image to fit and encodes it at the
 * slider's quality. The radio and combo handlers only enable or disable the inputs that Convert
 * reads. Every handler catches exceptions and shows "Error" in StatusLabel.
 */
using System;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;

namespace ImageResizer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public sealed partial class MainWindow : System.Windows.Window
    {

        /// <summary>
        /// Filled only by buttonBrowse_Click. Until then it is null, so Convert throws when it
        /// reads Length and the status shows "Error".
        /// </summary>
        private string[] files;
        private string appName;

        public MainWindow()
        {
            InitializeComponent();
            MessageBox.Show(this, "PELBEZA Image Resizer requires .NET Framework 4 to work.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Scales img to fit inside width×height and keeps its aspect ratio. Because the ratio can
        /// exceed 1, small images are enlarged. Exceptions are caught here, so one bad file does
        /// not stop Convert's loop.
        /// </summary>
        public void ResizeAndSave(Bitmap img, int width, int height, int quality, string outputPath)
        {
            try
            {
                int originalWidth = img.Width;
                int originalHeight = img.Height;

                float wMod = (float)width / originalWidth;
                float hMod = (float)height / originalHeight;

                // The smaller factor makes both sides fit. For example, 4000×3000 into 800×800
                // gives wMod 0.2 and hMod 0.267, so the ratio is 0.2 and the result is 800×600.
                float ratio = Math.Min(wMod, hMod);

                // The cast truncates, so fractional pixels are dropped rather than rounded.
                int newWidth = (int)(originalWidth * ratio);
                int newHeight = (int)(originalHeight * ratio);

                Bitmap newImage = new Bitmap(newWidth, newHeight, PixelFormat.Format32bppArgb);

                using (Graphics graphics = Graphics.FromImage(newImage))
                {
                    // Set the resize quality modes to high quality
                    graphics.CompositingQuality = CompositingQuality.HighQuality;
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.SmoothingMode = SmoothingMode.HighQuality;
                    // Draw the image into the target bitmap
                    graphics.DrawImage(img, 0, 0, newWidth, newHeight);
                }

                //Save image
                ImageCodecInfo Info = GetImageDecoders(ImageFormat.Jpeg);
                // A single encoder parameter carries the quality level taken from the slider.
                System.Drawing.Imaging.Encoder Qualities = System.Drawing.Imaging.Encoder.Quality;
                EncoderParameters Params = new EncoderParameters(1);
                EncoderParameter QualityParams = new EncoderParameter(Qualities, quality);
                Params.Param[0] = QualityParams;
                // Info is the codec whose FormatID matches JPEG, so the output is JPEG whatever
                // the source format was.
                newImage.Save(outputPath, Info, Params);
                newImage.Dispose();
            }
            catch (Exception ex)
            {
                // The exception is swallowed, and only the label reports it.
                StatusLabel.Content = "Error";
            }
        }

        private ImageCodecInfo GetImageDecoders(ImageFormat Format)
        {
            // Returns null when no codec matches, and throws if more than one matches.
            return ImageCodecInfo.GetImageDecoders().SingleOrDefault(e => e.FormatID == Format.Guid);
        }

        /// <summary>
        /// Processes every path in files in order. A parse or load failure leaves the loop, so the
        /// remaining files are skipped and Explorer is not opened.
        /// </summary>
        private void Convert()
        {
            try
            {
                for (int i = 0, count = files.Length; i != count; i++)
                {
                    var filePath = Path.GetFullPath(files[i]);
                    // The extension is always replaced, so for example C:\pics\cat.png becomes
                    // C:\pics\R-cat.JPG.
                    var fileName = Path.GetFileNameWithoutExtension(files[i]) + ".JPG";
                    var outputPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(files[i]), "R-" + fileName));
                    // The Bitmap keeps the source open until it is disposed after saving.
                    Bitmap img = new Bitmap(filePath);

                    int width;
                    int height;

                    //Computing Image Dimensions
                    if (PixelsRadio.IsChecked == true)
                    {
                        // The text is parsed as a double and then truncated, so "800.7" gives 800.
                        // Empty or non-numeric text throws.
                        width = (int)double.Parse(WidthTextBox.Text);
                        height = (int)double.Parse(HeightTextBox.Text);
                    }
                    else
                    {
                        // Indexes 0 to 7 map to 100 down to 30 in steps of 10. Index 8 reads the
                        // custom box. Any other index, including -1 when nothing is selected,
                        // keeps 100.
                        int PercentScale = 100;

                        if (PercentageComboBox.SelectedIndex == 0)
                        {
                            PercentScale = 100;
                        }
                        else if (PercentageComboBox.SelectedIndex == 1)
                        {
                            PercentScale = 90;
                        }
                        else if (PercentageComboBox.SelectedIndex == 2)
                        {
                            PercentScale = 80;
                        }
                        else if (PercentageComboBox.SelectedIndex == 3)
                        {
                            PercentScale = 70;
                        }
                        else if (PercentageComboBox.SelectedIndex == 4)
                        {
                            PercentScale = 60;
                        }
                        else if (PercentageComboBox.SelectedIndex == 5)
                        {
                            PercentScale = 50;
                        }
                        else if (PercentageComboBox.SelectedIndex == 6)
                        {
                            PercentScale = 40;
                        }
                        else if (PercentageComboBox.SelectedIndex == 7)
                        {
                            PercentScale = 30;
                        }
                        else if (PercentageComboBox.SelectedIndex == 8)
                        {
                            // The custom value is not range-checked. Zero or a negative value
                            // makes a zero or negative box, which makes the Bitmap constructor
                            // throw inside ResizeAndSave.
                            PercentScale = int.Parse(PercentTextBox.Text);
                        }
                        else
                        {
                            PercentScale = 100;
                        }

                        // Multiplying before dividing keeps integer precision. For example, 1920 *
                        // 70 / 100 gives 1344.
                        width = img.Width * PercentScale / 100;
                        height = img.Height * PercentScale / 100;
                    }

                    // In percentage mode the box has the image's own proportions, so the fit in
                    // ResizeAndSave just applies that scale.
                    ResizeAndSave(img, width, height, (int)QualitySlider.Value, outputPath);
                    img.Dispose();
                }

                // Opens only the folder of the first file, even when the selected files came from
                // several folders.
                Process.Start("explorer.exe", Path.GetDirectoryName(files[0]));
            }
            catch (Exception ex)
            {
                StatusLabel.Content = "Error";
            }
        }

        private void buttonBrowse_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                dialog.Multiselect = true;
                // The filter limits the dialog to common raster formats that Bitmap can load.
                dialog.Filter = "Images|*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff";
                if (dialog.ShowDialog(this) == true)
                {
                    files = dialog.FileNames;
                    // The joined text is for display only, because Convert reads files and not
                    // this box.
                    PathTextBox.Text = string.Join("; ", files);
                }
            }
            catch (Exception ex)
            {
                StatusLabel.Content = "Error";
            }
        }

        private void buttonConvert_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                StatusLabel.Content = "Processing...";
                // Convert is queued at background priority, so the window draws "Processing..."
                // first; "Completed!" is set before Convert runs, so an "Error" it sets still stands.
                Dispatcher.BeginInvoke(new Action(() => { StatusLabel.Content = "Completed!"; Convert(); }), System.Windows.Threading.DispatcherPriority.Background);
            }
            catch (Exception ex)
            {
                StatusLabel.Content = "Error";
            }
        }

        /// <summary>
        /// PercentageComboBox is checked for null because this handler can run while the XAML is
        /// still being loaded.
        /// </summary>
        private void radioPercentage_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                WidthTextBox.IsEnabled = false;
                HeightTextBox.IsEnabled = false;
                if (PercentageComboBox != null)
                {
                    PercentageComboBox.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                StatusLabel.Content = "Error";
            }
        }

        private void radioPixels_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                WidthTextBox.IsEnabled = true;
                HeightTextBox.IsEnabled = true;
                if (PercentageComboBox != null)
                {
                    PercentageComboBox.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                StatusLabel.Content = "Error";
            }
        }

        /// <summary>
        /// Enables the custom percent box only for index 8, the same index that makes Convert read
        /// PercentTextBox.
        /// </summary>
        private void comboBoxPercentage_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                if (PercentageComboBox.SelectedIndex == 8)
                {
                    if (PercentTextBox != null)
                    {
                        PercentTextBox.IsEnabled = true;
                    }
                }
                else
                {
                    if (PercentTextBox != null)
                    {
                        PercentTextBox.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                StatusLabel.Content = "Error";
            }
        }
    }
}
