<?xml version="1.0"?>
<!-- Turns the XML log export into HTML; HtmlExportVisitor puts the CSS and the product name in. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>
  <xsl:template match="/output">
    <html>
      <head>
        <title>APPLICATION_NAME</title>
        <style>CSS_FILE</style>
      </head>
      <body>
        <h1>APPLICATION_NAME</h1>
        <p>Server <xsl:value-of select="@server"/>, database <xsl:value-of select="@database"/>, exported on <xsl:value-of select="@time"/></p>
        <xsl:if test="@under_evaluation = '1'">
          <p class="warning">APPLICATION_NAME is under evaluation on this server and only every 10th operation has been exported.</p>
        </xsl:if>
        <table>
          <tr><th>LSN</th><th>Operation</th><th>Schema</th><th>Object</th><th>User</th><th>Transaction</th><th>Begin</th><th>State</th><th>Details</th></tr>
          <xsl:for-each select="operation">
            <tr>
              <td><xsl:value-of select="@lsn"/></td>
              <td><xsl:value-of select="@type"/></td>
              <td><xsl:value-of select="@schema"/></td>
              <td><xsl:value-of select="@object"/></td>
              <td><xsl:value-of select="@user"/></td>
              <td><xsl:value-of select="@trans_id"/></td>
              <td><xsl:value-of select="@trans_begin"/></td>
              <td><xsl:value-of select="@state"/></td>
              <td><xsl:apply-templates/></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
  <xsl:template match="column">
    <div><b><xsl:value-of select="@name"/></b> (<xsl:value-of select="@type"/>):
      <xsl:choose>
        <xsl:when test="old_value|new_value"><xsl:value-of select="old_value"/> -&gt; <xsl:value-of select="new_value"/></xsl:when>
        <xsl:otherwise><xsl:value-of select="."/></xsl:otherwise>
      </xsl:choose>
    </div>
  </xsl:template>
  <xsl:template match="ddl_details">
    <pre><xsl:value-of select="previous_state_script"/></pre>
    <pre><xsl:value-of select="subsequent_state_script"/></pre>
  </xsl:template>
  <xsl:template match="clustered_key"/>
  <xsl:template match="text()"/>
</xsl:stylesheet>
