<?xml version="1.0" encoding="utf-8"?>
<!-- Renders the crash at the 1-based position recordIndex as an HTML table. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />
  <xsl:param name="recordIndex" select="1" />
  <xsl:template match="/">
    <table class="record" border="1" cellpadding="3">
      <xsl:for-each select="crashes/crash[position() = $recordIndex]/*">
        <tr>
          <th align="left"><xsl:value-of select="translate(local-name(), '_', ' ')" /></th>
          <td><xsl:value-of select="." /></td>
        </tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
