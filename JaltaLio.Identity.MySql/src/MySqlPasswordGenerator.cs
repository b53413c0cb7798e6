/*
 * Defines one password policy and uses it both to generate random passwords and to check them.
 * GeneratePassword places one character from each required class at a random position. It then
 * pads to four more than the required length with characters from randomly chosen classes, drawing
 * every index from a cryptographic generator through rejection sampling. IsPasswordValid applies
 * the same policy and reports only its first error.
 */
namespace JaltaLio.Identity.MySql
{
    using Microsoft.AspNet.Identity;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;

    public class MySqlPasswordValidator
    {
        /// <summary>
        /// MySqlUserManager and both methods below call this, so changing a rule here changes
        /// generation, checking and account passwords together.
        /// </summary>
        public static PasswordValidator GetPasswordValidator()
        {
            PasswordValidator pwdValidator = new PasswordValidator();
            pwdValidator.RequiredLength = 8;
            pwdValidator.RequireNonLetterOrDigit = true;
            pwdValidator.RequireDigit = true;
            pwdValidator.RequireLowercase = true;
            pwdValidator.RequireUppercase = true;
            return pwdValidator;
        }
    }


    public class MySqlPasswordGenerator
    {
        public static string GeneratePassword()
        {
            PasswordValidator pwdValidator = MySqlPasswordValidator.GetPasswordValidator();

            string[] randomChars = new[] {
                "ABCDEFGHJKLMNOPQRSTUVWXYZ",    // uppercase
                "abcdefghijkmnopqrstuvwxyz",    // lowercase
                "0123456789",                   // digits
                "!@$?_-"                        // non-alphanumeric
            };
            using (RandomNumberGenerator rand = RandomNumberGenerator.Create())
            {
                List<char> chars = new List<char>();

                // Each insertion index runs from 0 to Count inclusive, so the required characters
                // land in random order instead of fixed positions.
                if (pwdValidator.RequireUppercase)
                    chars.Insert(NextRandom(rand, 0, chars.Count + 1),
                        randomChars[0][NextRandom(rand, 0, randomChars[0].Length)]);

                if (pwdValidator.RequireLowercase)
                    chars.Insert(NextRandom(rand, 0, chars.Count + 1),
                        randomChars[1][NextRandom(rand, 0, randomChars[1].Length)]);

                if (pwdValidator.RequireDigit)
                    chars.Insert(NextRandom(rand, 0, chars.Count + 1),
                        randomChars[2][NextRandom(rand, 0, randomChars[2].Length)]);

                if (pwdValidator.RequireNonLetterOrDigit)
                    chars.Insert(NextRandom(rand, 0, chars.Count + 1),
                        randomChars[3][NextRandom(rand, 0, randomChars[3].Length)]);

                // With RequiredLength 8 and four required characters, the loop adds eight more,
                // giving 12. Each pick first chooses a class uniformly, so short classes such as
                // the six symbols appear as often as the alphabets.
                for (int i = chars.Count; i < pwdValidator.RequiredLength + 4; i++)
                {
                    string rcs = randomChars[NextRandom(rand, 0, randomChars.Length)];
                    chars.Insert(NextRandom(rand, 0, chars.Count + 1),
                        rcs[NextRandom(rand, 0, rcs.Length)]);
                }

                return new string(chars.ToArray());
            }
        }

        private static int NextRandom(RandomNumberGenerator rng, int minValue, int maxValue)
        {
            // An empty or inverted range returns minValue instead of reaching a modulo by zero
            // below.
            if (maxValue <= minValue)
                return minValue;

            uint range = (uint)(maxValue - minValue);
            // limit is the largest multiple of range not above uint.MaxValue, and redrawing values
            // at or above it removes modulo bias. For range 10, limit is 4294967290, so only the
            // six values from there to uint.MaxValue are redrawn.
            uint limit = uint.MaxValue - (uint.MaxValue % range);
            byte[] buffer = new byte[4];
            uint value;
            do
            {
                rng.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            }
            while (value >= limit);

            return (int)(minValue + value % range);
        }


        public static MySqlPasswordResult IsPasswordValid(string strPassword)
        {
            // This blocks on the validator task. Error stays null on success, and only the first
            // message is kept on failure.
            var result = MySqlPasswordValidator.GetPasswordValidator().ValidateAsync(strPassword).Result;
            MySqlPasswordResult pwdResult = new MySqlPasswordResult();
            pwdResult.Succeeded = result.Succeeded;
            if (result.Errors != null && result.Errors.Count() > 0)
                pwdResult.Error = result.Errors.FirstOrDefault();
            return pwdResult;
        }
    }

    public class MySqlPasswordResult
    {
        public bool Succeeded { get; set; }

        public string Error { get; set; }
    }
}
