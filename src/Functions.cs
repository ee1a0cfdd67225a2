#define DEBUG
using System;

using System.Windows;


using System.Windows.Controls;
public static class ArrayHelper
{
    public static int FirstIndex(this Array aArray)
    {
        return 1;
    }

    public static int LastIndex(this Array aArray)
    {
        int nEndu = aArray.Length - 1;
        int nEndx = nEndu + 1;
        return nEndx;
    }

}
public class lItems
{
    public string NAZOV { get; set; }  // Nazov artiklu
    public decimal CENA { get; set; }  // Cena
    public string DAKO { get; set; }   // Txt DPH sadza
    public decimal MNOZ { get; set; }  // Velkost baleni alco
    public lItems(string xNaz, decimal xCena, string xDak, decimal xMno)
    {
        this.NAZOV = xNaz;
        this.CENA = xCena;
        this.DAKO = xDak;
        this.MNOZ = xMno;
    }
}
