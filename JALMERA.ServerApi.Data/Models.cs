/*
 * Plain data classes for the server API: the result of a login with its token, users, licenses,
 * news items, themes, theme versions and their files, plus constant application ids. They hold no
 * logic, and ThemeVersion refers to its Theme and ThemeFile to its ThemeVersion only through
 * integer id properties.
 */
using System;

namespace JALMERA.ServerApi.Data
{
    /// <summary>
    /// The ids are int constants, so they can be used in attributes and switch cases.
    /// </summary>
    public static class Application
    {
        public const int JalmeraId = 1;

        public const int JalmeraThemeEditorId = 2;
    }

    public class UserLogin
    {
        public int UserId { get; set; }

        public string UserName { get; set; }

        public string Email { get; set; }

        public bool EmailConfirmed { get; set; }

        public string LoginToken { get; set; }
    }

    public class User
    {
        public int Id { get; set; }

        public string UserName { get; set; }

        public string Email { get; set; }
    }

    public class License
    {
        public int Id { get; set; }

        public string Key { get; set; }
    }

    public class NewsItem
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public DateTime Date { get; set; }
    }

    public class Theme
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }

    public class ThemeVersion
    {
        public int Id { get; set; }

        public int ThemeId { get; set; }

        public string Version { get; set; }
    }

    public class ThemeFile
    {
        public int ThemeVersionId { get; set; }

        public string FileName { get; set; }
    }
}
