<?xml version="1.0" encoding="utf-8"?>
<!-- The notice as the form ConvertXmlFormToCalcData reads: one page, a field per value (an amount
     in dollars or, with a decimal point, in cents), a table per group of values. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" />
  <xsl:template match="/">
    <form><page id="NOA" inst="1"><xsl:apply-templates select="*/*" /></page></form>
  </xsl:template>
  <xsl:template match="*[*]">
    <tl id="{position()}"><xsl:apply-templates select="*" /></tl>
  </xsl:template>
  <xsl:template match="*[not(*)][normalize-space()]">
    <xsl:choose>
      <xsl:when test="number(.) != number(.)"><field id="{position()}" type="STRING"><xsl:value-of select="." /></field></xsl:when>
      <xsl:when test="contains(., '.')"><field id="{position()}" type="CENTS"><xsl:value-of select="format-number(. * 100, '0')" /></field></xsl:when>
      <xsl:otherwise><field id="{position()}" type="DOLLARDS"><xsl:value-of select="number(.)" /></field></xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
