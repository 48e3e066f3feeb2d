/*
 * Builds the subject line and HTML body template for three account emails in English or German: a
 * welcome email with a confirmation link, a password reset email and a password-changed notice.
 * Each method compares a locale number with the Locales enum values cast to int. It returns a new
 * LocalizedEmail whose body still holds string.Format placeholders for the caller to fill; nothing
 * here sends mail or keeps state.
 */
using Melvanex.Application.Services.Email;
using Melvanex.Domain.Aggregates.LocaleAgg;

namespace Melvanex.Application.Utils
{
    /// <summary>
    /// The class is static and holds no fields, so the methods can be called in any order; every
    /// call returns a new LocalizedEmail that the caller may change.
    /// </summary>
    public static class EmailUtils
    {
        /// <summary>
        /// Locale 1 gives English and 2 gives German; any other value falls back to English.
        /// </summary>
        public static LocalizedEmail ComposeWelcomeEmail(int locale)
        {
            // Subjects take no placeholders and need no formatting.
            var subject_en = "Welcome to Tower 360";
            var subject_de = "Willkommen bei Tower 360";
            // {0} takes the greeting line and {1} the confirmation link, used both as href and
            // link text, so the caller must fill both with string.Format.
            var bodyTemplate_en = "<html><body><p>{0}</p>" +
                                  "<p>Welcome to the Tower 360 program! We look forward to a long and mutually " +
                                  "beneficial relationship between yourself and Tower 360.<p>" +
                                  "Please confirm registration: " +
                                  "<a target='_blank' href='{1}'>{1}</a></p>" +
                                  "<p><br>Best regards, <br>Tower 360</body></html>";
            // This template must keep the same placeholders as the English one so that one
            // string.Format call with a greeting and a link works for either locale. Any literal
            // brace added to a template must be written as {{ or }}, or string.Format throws a
            // FormatException.
            var bodyTemplate_de = "<html><body><p>{0}</p>" +
                                  "<p>Willkommen im Tower 360 Programm! Wir freuen uns auf eine lange und gegenseitig " +
                                  "vorteilhafte Beziehung zwischen dir und dem Tower 360.<p>" +
                                  "Bitte bestätige die Anmeldung: " +
                                  "<a target='_blank' href='{1}'>{1}</a></p>" +
                                  "<p><br>Freundliche Grüße, <br>Tower 360</body></html>";

            // The default branch returns the English template too, so an unknown locale still
            // sends a usable email.
            switch (locale)
            {
                // Casting the enum members to int lets the method take a plain int while still
                // matching them, so the numbers callers pass must follow the enum's values.
                case (int)Locales.English:
                    return new LocalizedEmail
                    {
                        Subject = subject_en,
                        BodyTemplate = bodyTemplate_en
                    };
                // For example, formatting this body with greeting "Hallo" and link L gives a first
                // paragraph of Hallo and an anchor whose href and text are both L.
                case (int)Locales.German:
                    return new LocalizedEmail
                    {
                        Subject = subject_de,
                        BodyTemplate = bodyTemplate_de
                    };
                default:
                    return new LocalizedEmail
                    {
                        Subject = subject_en,
                        BodyTemplate = bodyTemplate_en
                    };
            }
        }

        /// <summary>
        /// Same locale rule as the welcome email: 1 English, 2 German, anything else English.
        /// </summary>
        public static LocalizedEmail ComposeResetPasswordEmail(int locale)
        {
            var subject_en = "Reset your password to Tower 360";
            var subject_de = "Setzen Sie Ihr Passwort auf Tower 360 zurück";
            // {0} is the greeting and {1} the reset link, which appears twice.
            var bodyTemplate_en = "<html><body><p>{0}</p>" +
                                  "<p>You can reset your password by clicking the link below: " +
                                  "<a target='_blank' href='{1}'>{1}</a></p>" +
                                  "<p><br>Best regards, <br>Tower 360</body></html>";
            // This template has the same two placeholders as the English reset body, so callers
            // can format either one the same way.
            var bodyTemplate_de = "<html><body><p>{0}</p>" +
                                  "<p>Sie können Ihr Passwort zurücksetzen, indem Sie auf den untenstehenden Link klicken: " +
                                  "<a target='_blank' href='{1}'>{1}</a></p>" +
                                  "<p><br>Freundliche Grüße, <br>Tower 360</body></html>";

            // As in the welcome method, only the two enum values choose a language; every other
            // number, including 0 and negative values, gets English.
            switch (locale)
            {
                case (int)Locales.English:
                    return new LocalizedEmail
                    {
                        Subject = subject_en,
                        BodyTemplate = bodyTemplate_en
                    };
                case (int)Locales.German:
                    return new LocalizedEmail
                    {
                        Subject = subject_de,
                        BodyTemplate = bodyTemplate_de
                    };
                // The result looks the same as the English case, so callers cannot tell from it
                // whether the locale was recognised.
                default:
                    return new LocalizedEmail
                    {
                        Subject = subject_en,
                        BodyTemplate = bodyTemplate_en
                    };
            }
        }

        /// <summary>
        /// Same locale rule: 1 English, 2 German, otherwise English.
        /// </summary>
        public static LocalizedEmail ComposeConfirmationPasswordEmail(int locale)
        {
            // This notice has no link because it only reports a change that has already been made.
            var subject_en = "Password to Tower 360 has been changed!";
            var subject_de = "Passwort auf Tower 360 wurde geändert!";
            // Only {0} is used here, so formatting with a link argument leaves the body unchanged.
            var bodyTemplate_en = "<html><body><p>{0}</p>" +
                                  "<h4>Your password has been successfully changed!</h4>" +
                                  "<p><br>Best regards, <br>Tower 360</body></html>";
            var bodyTemplate_de = "<html><body><p>{0}</p>" +
                                  "<h4>Ihr Passwort wurde erfolgreich geändert!</h4>" +
                                  "<p><br>Freundliche Grüße, <br>Tower 360</body></html>";

            // German is returned only for the German enum value.
            switch (locale)
            {
                case (int)Locales.English:
                    return new LocalizedEmail
                    {
                        Subject = subject_en,
                        BodyTemplate = bodyTemplate_en
                    };
                case (int)Locales.German:
                    return new LocalizedEmail
                    {
                        Subject = subject_de,
                        BodyTemplate = bodyTemplate_de
                    };
                default:
                    return new LocalizedEmail
                    {
                        Subject = subject_en,
                        BodyTemplate = bodyTemplate_en
                    };
            }
        }
    }
}
