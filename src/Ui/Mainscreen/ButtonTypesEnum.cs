/*
 * Declares one enum value per main-screen button kind; members get implicit integers from zero in
 * declaration order, so inserting a member renumbers every later one.
 */
namespace Ui.Mainscreen
{
    public enum ButtonTypesEnum
    {
        Home,
        InteriorEdit,
        ClothesEdit,
        AppearanceEdit,
        PlayersList,
        Events,
        Office,
        Shop,
        Vip,
        QuestStoryLine,
        Follow,
        Garage,
        Club,
        Casino,
        Profile,
        LeaderBoard,
        Acheavments,
        Settings,
        Map,
        Coins,
        Bucks,
        Quests,
        Collections,
        DanceBattle,
        News,
        BundleLimit,
        Charisma,
        Recycles
    }
}
