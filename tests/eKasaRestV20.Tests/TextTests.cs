/*
 * Checks that DTOCW writes a date as yyyy-MM-dd and CTODW reads it back unchanged.
 */
using System;
using eKasaRestV20;
using Xunit;

public class TextTests
{
    [Fact]
    public void DateForSqlRoundTrips()
    {
        DateTime d = new DateTime(2026, 12, 14);
        Assert.Equal("2026-12-14", Functions.DTOCW(d));
        Assert.Equal(d, Functions.CTODW(Functions.DTOCW(d)));
    }
}
