/*
 * Shows log entries in a rich text box as monospaced paragraphs, each made of a light-blue
 * elapsed-time and timestamp span, a severity span coloured by level, and the source and message.
 * Entries are built on the dispatcher thread, can be scrolled into view once rendered, and the
 * whole log can be saved as plain text.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Microsoft.Win32;
using System.IO;
using System.Windows.Controls;
using Intel.Alrovel.Common.Logging;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Logging
{
    /// <summary>
    /// Interaction logic for DebugView.xaml
    /// </summary>
    public partial class DebugView
    {
        /// <summary>
        /// Captured once at construction; every entry's "[+Ns]" counter is the seconds elapsed
        /// since this moment.
        /// </summary>
        private readonly DateTime _startTime = DateTime.Now;

        public DebugView()
        {
            InitializeComponent();
            // Starts from a fresh empty FlowDocument, which AddLog then appends paragraphs to.
            txtRich.Document = new FlowDocument();
        }

        public void AddLog(LogLevel severity, string source, string message, DateTime timestamp)
        {
            // BeginInvoke queues the work on the view's dispatcher without waiting, so AddLog
            // returns at once.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Paragraph paragraph = new Paragraph
                {
                    TextAlignment = TextAlignment.Left,
                    FontFamily = new FontFamily("Courier New"),
                    LineHeight = 1,
                    FontSize = 12.0
                };

                Span spanCounter = new Span { Background = Brushes.LightBlue };
                // The counter uses the time when the queued action runs, not the timestamp
                // argument; "###,##0" rounds to whole seconds with group separators, e.g. 1234.6 s
                // gives "[+1,235s]".
                spanCounter.Inlines.Add(string.Format("[+{0}s] {1}  ", DateTime.Now.Subtract(_startTime).TotalSeconds.ToString("###,##0"), timestamp));

                paragraph.Inlines.Add(spanCounter);

                Span spanSeverity = new Span();
                // Levels not listed here keep the default brushes.
                switch (severity)
                {
                    case LogLevel.Info:
                        spanSeverity.Background = Brushes.Green;
                        spanSeverity.Foreground = Brushes.White;
                        break;

                    case LogLevel.Warning:
                        spanSeverity.Background = Brushes.Yellow;
                        spanSeverity.Foreground = Brushes.Black;
                        break;

                    case LogLevel.Fatal:
                    case LogLevel.Error:
                        spanSeverity.Background = Brushes.Red;
                        spanSeverity.Foreground = Brushes.White;
                        break;

                    case LogLevel.Debug:
                    case LogLevel.Trace:
                        spanSeverity.Foreground = Brushes.Blue;
                        break;
                }

                spanSeverity.Inlines.Add(new Run(severity.ToString()));
                paragraph.Inlines.Add(spanSeverity);

                paragraph.Inlines.Add($" [{source}] {message}");

                txtRich.Document.Blocks.Add(paragraph);

                // IsChecked is a nullable bool, so an indeterminate box counts as unchecked.
                if (chkAutoScroll.IsChecked == true)
                {
                    // Scrolling waits for Loaded because the new paragraph has no layout yet right
                    // after being added.
                    paragraph.Loaded += P_Loaded;
                }

            }));
        }

        private void P_Loaded(object sender, RoutedEventArgs e)
        {
            Paragraph par = (Paragraph)sender;
            // Detaching first makes the handler run only once per paragraph.
            par.Loaded -= P_Loaded;
            par.BringIntoView();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog { Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*" };

            if (dialog.ShowDialog() == true)
            {
                using (FileStream fileStream = File.Create(dialog.FileName))
                {
                    // The range spans the whole document, and DataFormats.Text writes only its
                    // text, so colours are dropped.
                    TextRange range = new TextRange(txtRich.Document.ContentStart, txtRich.Document.ContentEnd);
                    range.Save(fileStream, DataFormats.Text);
                }
            }

        }
    }
}
