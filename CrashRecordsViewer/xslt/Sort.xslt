<?xml version="1.0" encoding="utf-8"?>
<!-- Sorts a choice list's value pairs by their text. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/valuepairs">
    <valuepairs>
      <xsl:for-each select="valuepair">
        <xsl:sort select="text" />
        <xsl:copy-of select="." />
      </xsl:for-each>
    </valuepairs>
  </xsl:template>
</xsl:stylesheet>
