/*
 * Extension helpers for the game's enums. One helper checks whether a character gender may wear a
 * clothes item, another converts a body-part gender into a character gender, and another lists
 * every value of an enum. The rest map UI enum values to localization key strings. Each mapping is
 * an exhaustive switch, so an unmapped value throws instead of producing a key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Map.Objects.Characters;
using Skinning.BodyParts;
using Skinning.Clothes;
using Ui.EventCreate;
using Ui.Office;
using Ui.Quotes;

public static class EnumExtension
{
    /// <summary>
    /// Male accepts Male or Unisex clothes, and Female accepts Female or Unisex. Because &amp;&amp;
    /// binds tighter than ||, this reads as two grouped clauses. For example, Female with Male
    /// clothes returns false, and any gender value other than Male or Female returns false for
    /// every belonging.
    /// </summary>
    public static bool Compare(this CharacterGender characterGender, ClothesBelonging clothesBelonging)
    {
        return characterGender == CharacterGender.Male
               && (clothesBelonging == ClothesBelonging.Male || clothesBelonging == ClothesBelonging.Unisex)
               ||
               characterGender == CharacterGender.Female
               && (clothesBelonging == ClothesBelonging.Female || clothesBelonging == ClothesBelonging.Unisex);
    }

    /// <summary>
    /// T must be an enum type, because Enum.GetValues throws ArgumentException otherwise. Values
    /// come back in the order of their underlying numbers.
    /// </summary>
    public static IEnumerable<T> GetValues<T>()
    {
        return Enum.GetValues(typeof(T)).Cast<T>();
    }

    public static string GetLocalizationKey(this DepartmentType myEnum)
    {
        // The keys do not always echo the enum names: CityImprovement maps to "decoration" and
        // HumanRights to "law". A department added to the enum without a case here throws
        // NotImplementedException at lookup time.
        switch (myEnum)
        {
            case DepartmentType.CityImprovement:
                return "department_name_decoration";
            case DepartmentType.Delivery:
                return "department_name_delivery";
            case DepartmentType.Environment:
                return "department_name_environment";
            case DepartmentType.Event:
                return "department_name_events";
            case DepartmentType.AnimalProtection:
                return "department_name_animals";
            case DepartmentType.HumanRights:
                return "department_name_law";
            default:
                throw new NotImplementedException();
        }
    }

    public static string GetLocalizationKey(this EventMembersType myEnum)
    {
        // Each relationship filter has its own key, and any other value throws
        // NotImplementedException.
        switch (myEnum)
        {
            case EventMembersType.All:
                return "relationship_name_all";
            case EventMembersType.Colleagues:
                return "relationship_name_colleagues";
            case EventMembersType.Friends:
                return "relationship_name_friends";
            case EventMembersType.BestFriends:
                return "relationship_name_best_friends";
            case EventMembersType.Loved:
                return "relationship_name_loved";
            case EventMembersType.Spouse:
                return "relationship_name_spouse";
            default:
                throw new NotImplementedException();
        }
    }

    public static CharacterGender Gender(this BodyPartBelonging belonging)
    {
        // Only Male and Female convert. Any other belonging throws ArgumentOutOfRangeException
        // naming the parameter.
        switch (belonging)
        {
            case BodyPartBelonging.Male:
                return CharacterGender.Male;
            case BodyPartBelonging.Female:
                return CharacterGender.Female;
            default:
                throw new ArgumentOutOfRangeException("belonging", belonging, null);
        }
    }

    public static string GetLocalizationKey(this EventVisibilityType myEnum)
    {
        // Only All and VIP have keys, and any other value throws.
        switch (myEnum) {
            case EventVisibilityType.All:
                return "social_eventcreate_list_visibility_all";
            case EventVisibilityType.VIP:
                return "social_eventcreate_list_visibility_vip";
            default:
                throw new NotImplementedException();
        }
    }
    
    public static string GetLocalizationKey(this QuoteType myEnum) {
        // Each key is "quote_category_" followed by the enum member's name. A new QuoteType member
        // needs its own case here, or it throws NotImplementedException.
        switch (myEnum) {
            case (QuoteType.greetings):
                return "quote_category_greetings";
            case (QuoteType.goodbyes):
                return "quote_category_goodbyes";
            case (QuoteType.requests):
                return "quote_category_requests";
            case (QuoteType.suggestions):
                return "quote_category_suggestions";
            case (QuoteType.emotions_positive):
                return "quote_category_emotions_positive";
            case (QuoteType.emotions_negative):
                return "quote_category_emotions_negative";
            case (QuoteType.relationships_positive):
                return "quote_category_relationships_positive";
            case (QuoteType.relationships_negative):
                return "quote_category_relationships_negative";
            case (QuoteType.questions):
                return "quote_category_questions";
            case (QuoteType.answers):
                return "quote_category_answers";
            default:
                throw new NotImplementedException();
        }
    }
}
