<?xml version="1.0" encoding="utf-8"?>
<!-- Choice list for the Light filter: one value pair per crash, unsorted. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/">
    <valuepairs xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xsi:noNamespaceSchemaLocation="xslt/choices.xsd">
      <xsl:for-each select="crashes/crash/Light">
        <valuepair>
          <value><xsl:value-of select="." /></value>
          <text><xsl:value-of select="." /></text>
        </valuepair>
      </xsl:for-each>
    </valuepairs>
  </xsl:template>
</xsl:stylesheet>
