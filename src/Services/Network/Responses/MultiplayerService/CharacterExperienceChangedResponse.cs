/*
 * Plain int fields named as their payload keys: cid, uid, experience, progress and next_lvl_exp.
 */
namespace Services.Network.Responses.MultiplayerService
{
    public class CharacterExperienceChangedResponse
    {
        public int cid;
        public int uid;
        public int experience;
        public int progress;
        public int next_lvl_exp;
    }
}
