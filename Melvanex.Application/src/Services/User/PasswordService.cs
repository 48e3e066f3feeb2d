/*
 * Generates random passwords from four character groups, and hex tokens, using a cryptographic
 * random generator for passwords. Generate picks a length, then fills each position by choosing a
 * group not yet used in the current round of four and a character not yet used in that group's
 * current cycle. As a result, every four consecutive positions starting at the first hold one
 * character from each group.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Melvanex.Application.Services.User
{
    public class PasswordService : IPasswordService
	{
		private const int DefaultMinPasswordLength = 8;
		private const int DefaultMaxPasswordLength = 10;

		private const string PasswordCharsLcase = "abcdefgijkmnopqrstwxyz";
		private const string PasswordCharsUcase = "ABCDEFGHJKLMNPQRSTWXYZ";
		private const string PasswordCharsNumeric = "23456789";
		private const string PasswordCharsSpecial = "!#";

	    public string Generate()
	    {
		    return Generate(DefaultMinPasswordLength, DefaultMaxPasswordLength);
        }

	    public string Generate(int length)
	    {
		    return Generate(length, length);
	    }

	    public string Generate(int minLength, int maxLength)
	    {
		    // Invalid bounds return null instead of throwing; equal bounds give a fixed length.
		    if (minLength <= 0 || maxLength <= 0 || minLength > maxLength)
			    return null;

		    var charGroups = new[]
		    {
			    PasswordCharsLcase.ToCharArray(),
			    PasswordCharsUcase.ToCharArray(),
			    PasswordCharsNumeric.ToCharArray(),
			    PasswordCharsSpecial.ToCharArray()
		    };

		    var charsLeftInGroup = new int[charGroups.Length];

		    for (var i = 0; i < charsLeftInGroup.Length; i++)
			    charsLeftInGroup[i] = charGroups[i].Length;

		    var leftGroupsOrder = new int[charGroups.Length];

		    for (var i = 0; i < leftGroupsOrder.Length; i++)
			    leftGroupsOrder[i] = i;

		    using var rng = new RNGCryptoServiceProvider();

		    // Passing maxLength + 1 makes the upper bound inclusive, so the defaults give 8, 9 or
		    // 10 characters.
		    var password = minLength < maxLength ? new char[NextRandom(rng, minLength, maxLength + 1)] : new char[minLength];

		    var lastLeftGroupsOrderIdx = leftGroupsOrder.Length - 1;

		    for (var i = 0; i < password.Length; i++)
		    {
			    int nextLeftGroupsOrderIdx;
			    if (lastLeftGroupsOrderIdx == 0)
				    nextLeftGroupsOrderIdx = 0;
			    else
				    nextLeftGroupsOrderIdx = NextRandom(rng, 0, lastLeftGroupsOrderIdx + 1);

			    var nextGroupIdx = leftGroupsOrder[nextLeftGroupsOrderIdx];

			    var lastCharIdx = charsLeftInGroup[nextGroupIdx] - 1;

			    // The chosen character is swapped to the end of the group's unused part and the
			    // count shrinks, so it cannot repeat until the group is used up; then the whole
			    // group becomes eligible again.
			    var nextCharIdx = lastCharIdx == 0 ? 0 : NextRandom(rng, 0, lastCharIdx + 1);

			    password[i] = charGroups[nextGroupIdx][nextCharIdx];

			    if (lastCharIdx == 0)
				    charsLeftInGroup[nextGroupIdx] = charGroups[nextGroupIdx].Length;
			    else
			    {
				    if (lastCharIdx != nextCharIdx)
				    {
					    var tempChar = charGroups[nextGroupIdx][lastCharIdx];
					    charGroups[nextGroupIdx][lastCharIdx] = charGroups[nextGroupIdx][nextCharIdx];
					    charGroups[nextGroupIdx][nextCharIdx] = tempChar;
				    }
				    charsLeftInGroup[nextGroupIdx]--;
			    }

			    // Groups cycle the same way: after four picks the index is back at 3 and all
			    // groups are eligible again.
			    if (lastLeftGroupsOrderIdx == 0)
				    lastLeftGroupsOrderIdx = leftGroupsOrder.Length - 1;
			    else
			    {
				    if (lastLeftGroupsOrderIdx != nextLeftGroupsOrderIdx)
				    {
					    var tempGroupIdx = leftGroupsOrder[lastLeftGroupsOrderIdx];
					    leftGroupsOrder[lastLeftGroupsOrderIdx] = leftGroupsOrder[nextLeftGroupsOrderIdx];
					    leftGroupsOrder[nextLeftGroupsOrderIdx] = tempGroupIdx;
				    }
				    lastLeftGroupsOrderIdx--;
			    }
		    }

		    return new string(password);
		}

	    public string GenerateToken()
	    {
		    // The Guid's 32 hex digits, with hyphens removed and letters uppercased.
		    return Guid.NewGuid().ToString().Replace("-", "").ToUpper();
        }

	    private static int NextRandom(RandomNumberGenerator rng, int minValue, int maxValue)
	    {
		    var range = (uint)(maxValue - minValue);
		    if (range == 0)
			    return minValue;

		    var buffer = new byte[4];
		    // Rejection sampling: limit is a multiple of range, so keeping only values below it
		    // makes value % range uniform. For range 10, uint.MaxValue % 10 is 5, limit is
		    // 4294967290, and 0..4294967289 holds exactly 429496729 full cycles.
		    var limit = uint.MaxValue - uint.MaxValue % range;
		    uint value;
		    do
		    {
			    rng.GetBytes(buffer);
			    value = BitConverter.ToUInt32(buffer, 0);
		    } while (value >= limit);

		    return minValue + (int)(value % range);
	    }
    }
}
