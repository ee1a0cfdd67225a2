/*
 * Shows fixed Slovak help text for the two import files. It covers the rule that the file name
 * must contain "TSK" or "TOV", the order of the fields, the separators and some sample lines.
 * Window_Loaded builds the text and places it in the NAVOD control, and nothing is read or written
 * anywhere else.
 */
namespace eKasaRestV20
{
    using System;
    using System.Windows;
    
    /// <summary>
    /// Interaction logic for ImportNavod.xaml
    /// </summary>
    public partial class ImportNavod : Window
    {
        public ImportNavod()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string Text = "";
            string nl = Environment.NewLine;
            // The lines are joined with Environment.NewLine, so the line breaks match the
            // platform. The text is rebuilt each time the window loads.
            Text =

nl + "Import tovarových skupín." + nl + nl + "Súbor vo formáte TXT musí v názve obsahovať sekvenciu 'TSK' aby nedošlo k zámene súborov. Napríklad MOJETSK.TXT" + nl
 + "Súbor musí obsahovať dva údaje a to KOD, ako dvojmiestny údaj (01 02 ..10  11 ......... 99) a názov skupiny."  + nl 
 +"Tieto dva údaje musia byť oddelené sparátorom a to bude tabelátorom alebo bodkočiarkou."+ nl + nl
 
 + "Príklad:" + nl + nl
 + "01;Polievky"  + nl
 + "02;Jedla z ryb"  + nl
 + "03;Cestoviny"  + nl
 + "."  + nl
 + "12;Nealko"  + nl
 + "13;Teple napoje" +nl+nl+nl

+"Import tovarov."+nl+nl
 + "Súbor vo formáte TXT musí v názve obsahovať sekvenciu 'TOV' aby nedošlo k zámene súborov. Napríklad MOJETOVARY.TXT"+nl
+"Súbor musí obsahovať údaje presne v uvedenom poradí:"+nl
+"Kód skupiny(dva znaky)" +nl 
+"Separátor (tabelátor alebo dvojbodka)" + nl
+"Kód tovaru (dva znaky)" + nl
+"Separátor (tabelátor alebo dvojbodka)" + nl 
+ "Názov tovaru (40 znakov)" + nl
+ "Separátor (tabelátor alebo dvojbodka)" + nl 
+ "Cena s DPH, desatinné miesta oddelené čiarkou" + nl
+ "Separátor (tabelátor alebo dvojbodka)" + nl 
+ "Sadzba DPH ako percento (20/ 10/ 0) alebo ako koeficient (1,20/ 1,10/ 1,00)" + nl + nl

+"Príklad:"+nl+nl
+ "01;01;Slepačí vývar;1,75;20"+nl
+ "01;02;Cesnaková;1,20,20"+nl
+ "01;03;Gulášová;1,50;20"+nl
+"." + nl
+"." + nl
+ "12;01;Pepsi Cola 0.25l;1,00;20"+nl
+ "12;02;Pepsi Cola light 0,25l;1,00;20"+nl + nl+nl

;

            // NAVOD receives the finished text in a single assignment.
            NAVOD.Text = Text;

        }
    }
}
