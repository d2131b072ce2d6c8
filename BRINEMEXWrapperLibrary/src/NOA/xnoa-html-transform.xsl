<?xml version="1.0" encoding="utf-8"?>
<!-- The notice as one HTML page: a paragraph per value; its css and image are those SaveResources writes. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" />
  <xsl:template match="/">
    <html>
      <head><link rel="stylesheet" href="css/noa.css" /></head>
      <body>
        <img src="images/blank.png" alt="" />
        <xsl:for-each select="//*[not(*)][normalize-space()]"><p><xsl:value-of select="." /></p></xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
