<?xml version="1.0" encoding="utf-8"?>
<!-- One Crash row per crash, read by DataSet.ReadXml as the summary table. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/">
    <Summary>
      <xsl:for-each select="crashes/crash">
        <Crash>
          <xsl:copy-of select="Crash_ID | Crash_Date | Crash_Time | County | Severity | Vehicles" />
        </Crash>
      </xsl:for-each>
    </Summary>
  </xsl:template>
</xsl:stylesheet>
