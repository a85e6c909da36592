/*
 * Holds a fixed table of integer codes and offers the same values as strings. The int array is
 * built once, when the class is first used, while the string array is rebuilt from it on every
 * read.
 */
namespace MelteZo.Data
{
    public static class MethaneExceptions
    {
        public static int[] MethaneExceptionsList { get; } = 
                [
                    9596, 8638, 8649, 8787, 10849, 8905, 9844, 9849, 9852, 9022, 12024,   9139, 9284, 10953,   10954, 10958,
                    10964, 9462, 9475, 9650, 18401, 19008, 19294, 19578, 10618, 10021, 11298, 11516, 12074, 12421,
                    14434, 12677, 14169, 12788, 12802, 13047, 13052, 12216, 14533, 15619, 17672, 17688, 19384, 17347,
                    17384, 18120, 17599, 17578, 17878, 18029, 18078, 18088, 18061, 18108, 18121, 18171, 18184, 18470,
                    18390, 18595, 18643, 18947, 19012, 19128, 19421, 19442, 19701, 19889, 12339, 14576, 12475, 12476,
                    12480, 12591, 13565, 13673, 13681, 15357, 13810, 14842, 12970, 12975, 12996, 13241, 13376, 13480,
                    13506, 15359, 13633, 15282, 14109, 13743, 13997, 14013, 12129, 12130, 12251, 12261, 14175, 14425,
                    14626, 14641, 14881, 14892, 14893, 14951, 15331, 16567, 16800, 16821, 16962, 16973, 17006, 17086,
                    17064, 17131
                ];

        /// <summary>
        /// Each read runs Select over the int array and allocates a new array in the same order, so
        /// 9596 becomes "9596". Cache the result if it is read in a loop.
        /// </summary>
        public static string[] StringMethaneExceptionList => MethaneExceptionsList.Select(x => x.ToString()).ToArray();
    }
}
