/*
 * Loads bitmap images either from a URI, returning null on failure, or by name from the
 * application's images folder, with two fallbacks ending at a generic portrait image.
 */
using System;
using System.Windows.Media.Imaging;

namespace AlviVik.XAMLUtilities
{
  public static class ImageHelpers
  {
    public static BitmapImage ImageFromUri(string uri)
    {
      if (uri == null
          || uri == "")
      {
        return null;
      }
      BitmapImage value;

      // The Uri is built outside the try, so a malformed string throws UriFormatException instead
      // of returning null.
      Uri source = new Uri(uri);
      try
      {
        value = new BitmapImage(source);
      }
      catch (Exception)
      {
        value = null;
      }
      return value;
    }

    public static BitmapImage GetImage(string name)
    {
      Uri source;
      // Name must not be null. A name without a dot gets ".bmp", so "hero" loads images/hero.bmp
      // while "hero.png" loads images/hero.png; an empty name loads the generic portrait.
      if (name != "")
      {
        if (name.IndexOf('.') == -1)
        {
          source = new Uri("pack://application:,,,/images/" + name + ".bmp");
        }
        else
        {
          source = new Uri("pack://application:,,,/images/" + name);
        }
      }
      else
      {
        source = new Uri("pack://application:,,,/images/portrait/generic.png");
      }
      try
      {
        return new BitmapImage(source);
      }
      catch (Exception)
      {
        // If the application resource can't be loaded, tries the same file relative to the site of
        // origin, then falls back to the generic portrait.
        try
        {
          source = new Uri("pack://siteoforigin:,,,/images/" + name + (name.IndexOf('.') == -1 ? ".bmp" : ""));
          return new BitmapImage(source);
        }
        catch
        {
          source = new Uri("pack://application:,,,/images/portrait/generic.png");
          return new BitmapImage(source);
        }
      }
    }
  }
}
