<?xml version="1.0" encoding="utf-8"?>
<!-- The notice's keywords, a line each ("keyword values", as GetKeywords reads them): for each
     value of a notice line (its line attribute), the line (16293) and its amount (16294). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" />
  <xsl:template match="/">
    <xsl:for-each select="//*[@line][normalize-space()]">
      <xsl:value-of select="concat('16293 ', @line, '&#10;16294 ', normalize-space(), '&#10;')" />
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
