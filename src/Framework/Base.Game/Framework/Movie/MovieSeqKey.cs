/*
 * Names the sequences a movie can hold, as const strings that C# copies into each caller at
 * compile time. Three key sequences cover normal, easy and hard difficulty. The classical mode has
 * its own key, section and score sequences, and camera and role animation sequences complete the
 * set.
 */
namespace ZaldaDor.Framework.Movie
{
    public static class MovieSeqKey
    {
        public const string SEQ_MUSIC_SECTION = "musicSection";                 // 音乐段落seq(背谱)
        public const string SEQ_BEATKEY_NORMAL = "beatKey";                     // 默认难度按键seq
        public const string SEQ_BEATKEY_EASY = "beatKeyEasy";                   // 简单难度按键seq
        public const string SEQ_BEATKEY_HARD = "beatKeyHard";                   // 困难难度按键seq
        public const string SEQ_CLASSICAL_NORMAL = "classicalKeyNormal";        // 篮球按键seq
        public const string SEQ_MUSIC_SECTION_CLASSICAL = "musicSectionClassical";//篮球段落seq(背谱)
        public const string SEQ_CLASSICAL_NORMAL_SCORE = "classicalKeyNormalScore";//篮球分数seq
        public const string SEQ_CAMERA = "camera";                               // 镜头动画seq
        public const string SEQ_ROLE_ANIM = "roleAnim";                         // 角色动画seq
    };
}
