<?xml version="1.0" encoding="utf-8"?>
<!-- Stand-in for the phone SDK's XAML build: writes the partial class of a page from its XAML. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">
  <xsl:output method="text"/>
  <xsl:param name="component"/>

  <xsl:template match="/*">
    <xsl:variable name="class" select="@x:Class"/>
    <xsl:variable name="name">
      <xsl:call-template name="last">
        <xsl:with-param name="text" select="$class"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:text>// &lt;auto-generated/&gt; from </xsl:text><xsl:value-of select="$component"/><xsl:text>
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace </xsl:text><xsl:value-of select="substring($class, 1, string-length($class) - string-length($name) - 1)"/><xsl:text>
{
    public partial class </xsl:text><xsl:value-of select="$name"/><xsl:text>
    {
</xsl:text>
    <xsl:for-each select="//*[@x:Name]">
      <xsl:text>        internal </xsl:text><xsl:call-template name="type"/><xsl:value-of select="concat(' ', @x:Name)"/><xsl:text>;
</xsl:text>
    </xsl:for-each>
    <xsl:text>
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            Application.LoadComponent(this, new global::System.Uri("</xsl:text><xsl:value-of select="$component"/><xsl:text>", global::System.UriKind.Relative));
</xsl:text>
    <xsl:for-each select="//*[@x:Name]">
      <xsl:text>            this.</xsl:text><xsl:value-of select="@x:Name"/><xsl:text> = (</xsl:text><xsl:call-template name="type"/><xsl:text>)this.FindName("</xsl:text><xsl:value-of select="@x:Name"/><xsl:text>");
</xsl:text>
    </xsl:for-each>
    <xsl:text>        }
    }
}
</xsl:text>
  </xsl:template>

  <!-- The part of a dotted name after its last dot. -->
  <xsl:template name="last">
    <xsl:param name="text"/>
    <xsl:choose>
      <xsl:when test="contains($text, '.')">
        <xsl:call-template name="last">
          <xsl:with-param name="text" select="substring-after($text, '.')"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$text"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- An element's CLR type: clr-namespace types in full, the presentation namespace's through the usings. -->
  <xsl:template name="type">
    <xsl:if test="starts-with(namespace-uri(), 'clr-namespace:')">
      <xsl:value-of select="substring-before(substring-after(namespace-uri(), 'clr-namespace:'), ';')"/>
      <xsl:text>.</xsl:text>
    </xsl:if>
    <xsl:value-of select="local-name()"/>
  </xsl:template>
</xsl:stylesheet>
