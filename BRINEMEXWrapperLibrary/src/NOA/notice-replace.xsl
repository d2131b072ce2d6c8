<?xml version="1.0" encoding="utf-8"?>
<!-- The notice, with the filing's accounts (accounts.xml as NOA.cs serves it) added at its end. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/*">
    <xsl:copy>
      <xsl:copy-of select="@*|node()" />
      <xsl:copy-of select="document('accounts.xml')/*/*" />
    </xsl:copy>
  </xsl:template>
</xsl:stylesheet>
