/*
 * Edits nine text lines stored on a device reached through GalteDor: either the header set or the
 * trailer set, as chosen by the string passed to the constructor ("H" or "D"). When the window
 * loads, it opens a port through Functions.GalteDorInitPort and keeps the handle in nHan. It then
 * fills the boxes R1 to R9 by sending one get command per line and stripping the first two
 * characters of each response with MGR. The OK button joins the trimmed boxes with tabs and sends
 * them as one set command; on success it aborts, disconnects the handle and closes. The handle is
 * therefore opened in Window_Loaded and must still be valid when PBOK_Click runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace OBTATRA
{
    /// <summary>
    /// Interakční logika pro GalteDorSetDL.xaml
    /// </summary>
    public partial class GalteDorSetDL : Window
    {
        /// <summary>
        /// Handle returned by Functions.GalteDorInitPort in Window_Loaded and reused by every later
        /// command; a value below 1 makes the window close during loading.
        /// </summary>
        protected int nHan;
        /// <summary>
        /// Status of the most recent SendCommand call; zero is treated as success, and each call
        /// overwrites the previous value.
        /// </summary>
        protected int nErr;
        /// <summary>
        /// Mode fixed by the constructor: "H" selects the header-line commands, "D" the
        /// trailer-line commands, and any other value makes the window close once loaded.
        /// </summary>
        protected string cHD;

        /// <summary>
        /// xHD is stored without any check; it is only inspected when the window loads.
        /// </summary>
        public GalteDorSetDL(string xHD)
        {
            InitializeComponent();
            cHD = xHD;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The title is set before the port is opened, so it is set even when the window closes
            // right after loading; any value other than "H" gets the second title.
            if(cHD == "H")
            {
                Title = "Horné LOGO...";
            }
            else
            {
                Title = "Dolné LOGO ...";
            }
            // The port is opened only here, so the handle exists before the fields are filled and
            // before OK can be clicked.
            nHan = Functions.GalteDorInitPort();
            if (nHan < 1)
            {
                this.Close();
            }
            else
            {
                // The mode is checked again here because the title choice above lets every value
                // other than "H" through; the default branch closes the window for those values.
                switch (cHD)
                {
                    case "H":
                        GETHL();
                        break;
                    case "D":
                        GETDL();
                        break;
                    default:
                        this.Close();
                        break;
                }
            }
            
        }
        private void GETHL()
        {
            // Each of the nine lines is fetched with its own command, whose argument is the line
            // number as text from "1" to "9". A failure shows an error box naming the command and
            // line, leaves that box empty, and moves on to the next line, so one bad line does not
            // stop the others.
            nErr = GalteDor.SendCommand(nHan, "getHeaderLine", "1");
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "getHeaderLine , 1");
                R1.Text = "";
            }
            else
            {
                // The response is read only after a successful send, and MGR drops its first two
                // characters before the text goes into the box.
                R1.Text = MGR(Functions.GalteDorGetResponse(nHan));
            }

            nErr = GalteDor.SendCommand(nHan, "getHeaderLine", "2");
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "getHeaderLine , 2");
                R2.Text = "";
            }
            else
            {
                R2.Text = MGR(Functions.GalteDorGetResponse(nHan));
            }
            nErr = GalteDor.SendCommand(nHan, "getHeaderLine", "3");
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "getHeaderLine , 3");
                R3.Text = "";
            }
            else
            {
                R3.Text = MGR(Functions.GalteDorGetResponse(nHan));
            }
            nErr = GalteDor.SendCommand(nHan, "getHeaderLine", "4");
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "getHeaderLine , 4");
                R4.Text = "";
            }
            else
            {
                R4.Text = MGR(Functions.GalteDorGetResponse(nHan));
            }
            nErr = GalteDor.SendCommand(nHan, "getHeaderLine", "5");
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "getHeaderLine , 5");
                R5.Text = "";
            }
            else
            {
                R5.Text = MGR(Functions.GalteDorGetResponse(nHan));
            }
            nErr = GalteDor.SendCommand(nHan, "getHeaderLine", "6");
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "getHeaderLine , 6");
                R6.Text = "";
            }
            else
            {
                R6.Text = MGR(Functions.GalteDorGetResponse(nHan));
            }
            nErr = GalteDor.SendCommand(nHan, "getHeaderLine", "7");
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "getHeaderLine , 7");
                R7.Text = "";
            }
            else
            {
                R7.Text = MGR(Functions.GalteDorGetResponse(nHan));
            }
            nErr = GalteDor.SendCommand(nHan, "getHeaderLine", "8");
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "getHeaderLine , 8");
                R8.Text = "";
            }
            else
            {
                R8.Text = MGR(Functions.GalteDorGetResponse(nHan));
            }
            nErr = GalteDor.SendCommand(nHan, "getHeaderLine", "9");
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "getHeaderLine , 9");
                R9.Text = "";
            }
            else
            {
                R9.Text = MGR(Functions.GalteDorGetResponse(nHan));
            }

        }
        private void GETDL()
        {
            // Mirrors GETHL with the trailer command: the same nine boxes are filled in the same
            // order, and an error on one line only blanks that box.
            nErr = GalteDor.SendCommand(nHan, "getTrailerLine", "1");
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "getTrailerLine , 1");
                R1.Text = "";
            }
            else
            {
                R1.Text = MGR(Functions.GalteDorGetResponse(nHan));
            }

            nErr = GalteDor.SendCommand(nHan, "getTrailerLine", "2");
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "getTrailerLine , 2");
                R2.Text = "";
            }
            else
            {
                R2.Text = MGR(Functions.GalteDorGetResponse(nHan));
            }
            nErr = GalteDor.SendCommand(nHan, "getTrailerLine", "3");
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "getTrailerLine , 3");
                R3.Text = "";
            }
            else
            {
                R3.Text = MGR(Functions.GalteDorGetResponse(nHan));
            }
            nErr = GalteDor.SendCommand(nHan, "getTrailerLine", "4");
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "getTrailerLine , 4");
                R4.Text = "";
            }
            else
            {
                R4.Text = MGR(Functions.GalteDorGetResponse(nHan));
            }
            nErr = GalteDor.SendCommand(nHan, "getTrailerLine", "5");
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "getTrailerLine , 5");
                R5.Text = "";
            }
            else
            {
                R5.Text = MGR(Functions.GalteDorGetResponse(nHan));
            }
            nErr = GalteDor.SendCommand(nHan, "getTrailerLine", "6");
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "getTrailerLine , 6");
                R6.Text = "";
            }
            else
            {
                R6.Text = MGR(Functions.GalteDorGetResponse(nHan));
            }
            nErr = GalteDor.SendCommand(nHan, "getTrailerLine", "7");
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "getTrailerLine , 7");
                R7.Text = "";
            }
            else
            {
                R7.Text = MGR(Functions.GalteDorGetResponse(nHan));
            }
            nErr = GalteDor.SendCommand(nHan, "getTrailerLine", "8");
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "getTrailerLine , 8");
                R8.Text = "";
            }
            else
            {
                R8.Text = MGR(Functions.GalteDorGetResponse(nHan));
            }
            nErr = GalteDor.SendCommand(nHan, "getTrailerLine", "9");
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "getTrailerLine , 9");
                R9.Text = "";
            }
            else
            {
                R9.Text = MGR(Functions.GalteDorGetResponse(nHan));
            }
        }
        /// <summary>
        /// Returns the part of cRow after its first two characters, or an empty string when cRow
        /// has two characters or fewer. For example, "XYText" gives "Text", and "XY" gives ""
        /// without reaching Substring.
        /// </summary>
        private string MGR(string cRow)
        {
            string cMGR;
            cMGR = "";
            if (cRow.Length > 2)
            {
                cMGR = cRow.Substring(2);
            }
            return cMGR;
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
             // The nine lines are sent as a single argument separated by tab characters, so the
             // result always holds nine fields and eight tabs even when boxes are empty. For
             // example, boxes "A", "" and "B" followed by six empty ones give "A\t\tB" and then
             // six more tabs.
             string cTab = "\t";
            
             // Each box is trimmed, so leading and trailing spaces typed by the user are not sent.
             string cR1 = R1.Text.Trim();
             string cR2 = R2.Text.Trim();
             string cR3 = R3.Text.Trim();
             string cR4 = R4.Text.Trim();
             string cR5 = R5.Text.Trim();
             string cR6 = R6.Text.Trim();
             string cR7 = R7.Text.Trim();
             string cR8 = R8.Text.Trim();
             string cR9 = R9.Text.Trim();

             switch (cHD)
             {
                 case "H":
                     nErr = GalteDor.SendCommand(nHan, "setHeaderLines", cR1 + cTab + cR2 + cTab + cR3 + cTab + cR4 + cTab + cR5 + cTab + cR6 + cTab + cR7 + cTab + cR8 + cTab + cR9);
                     // After a failed set, the error box is shown and the window stays open with
                     // the port still connected, so the user can correct the text and click OK
                     // again.
                     if (nErr != 0)
                     {
                         Functions.GalteDorErrorBox(nErr, "setHeaderLines");
                     }
                     else
                     {
                        // Abort and disconnect run only after a successful set, releasing the
                        // handle opened in Window_Loaded before the window closes.
                        GalteDor.Abort(nHan);
                        Functions.GalteDorDisconnect(nHan);
                        this.Close();
                     }
                     break;
                 case "D":
                     nErr = GalteDor.SendCommand(nHan, "setTrailerLines", cR1 + cTab + cR2 + cTab + cR3 + cTab + cR4 + cTab + cR5 + cTab + cR6 + cTab + cR7 + cTab + cR8 + cTab + cR9);
                     if (nErr != 0)
                     {
                         Functions.GalteDorErrorBox(nErr, "setTrailerLines");
                     }
                     else
                     {
                         // Only the trailer branch calls Functions.GalteDorTLInit(true), and it
                         // does so before the handle is aborted and disconnected.
                         Functions.GalteDorTLInit(true);
                         GalteDor.Abort(nHan);
                         Functions.GalteDorDisconnect(nHan);
                         this.Close();
                     }
                     break;
             }
            

          
        }
    }
}
