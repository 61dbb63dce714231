/*
 * Builds the stage checker for an action type. A static constructor scans the assembly that
 * defines AStageChecker once for subclasses carrying StrageCheckerActionType and maps each action
 * type to its class. Create builds an instance through the (List<string>, string) constructor and
 * then injects it, which runs the checker's OnPostInject subscription; unmapped action types yield
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Services.Quests.Data;
using Zenject;

namespace Services.Quests.StageCheckers
{
    public class StageCheckerFactory
    {
        [Inject] private DiContainer _diContainer;
        
        private static readonly Dictionary<ActionType, Type> TypeMapping;

        static StageCheckerFactory()
        {
            TypeMapping = new Dictionary<Data.ActionType, Type>();

            IEnumerable<Type> assembliesTypes = Assembly.GetAssembly(typeof(AStageChecker)).GetTypes()
                .Where(t => t.IsSubclassOf(typeof(AStageChecker)));
            
            foreach (Type type in assembliesTypes)
            {
                // Subclasses without the attribute are skipped and can never be created by Create.
                object[] attributes = type.GetCustomAttributes(typeof(StrageCheckerActionType), false);
                
                if(!attributes.Any())
                    continue;
                
                StrageCheckerActionType attribute = (StrageCheckerActionType)attributes.First();
                
                // Add throws on a second class for the same action type, and inside a static
                // constructor that fails the whole type.
                TypeMapping.Add(attribute.ActionType, type);
            }
        }
        
        public static bool TryGetCheckerType(Data.ActionType dataType, out Type checkerType)
        {
            return TypeMapping.TryGetValue(dataType, out checkerType);
        }

        public AStageChecker Create(ActionType actionType, List<string> actionTarget, string locationType)
        {
            if (!TryGetCheckerType(actionType, out Type type))
                return null;

            // Each checker class must have a public constructor taking (List<string>, string) for
            // this call to find it.
            AStageChecker stageChecker = (AStageChecker)Activator.CreateInstance(type, actionTarget, locationType);
            // Injection must follow construction, because the [Inject] methods subscribe the
            // checker to its events.
            _diContainer.Inject(stageChecker);

            return stageChecker;
        }
    }
}
