/*
 * Declares three enums for office departments and tasks; the two status enums share their first
 * three members and numbers, differing only in the last value, Base versus Done.
 */
using System;
using UnityEngine.EventSystems;
using Utils;

namespace Ui.Office
{
    public enum DepartmentStatus
    {
        ReadyToStart,
        InProgress,
        ReadyForCollection,
        Base
    }

    public enum TaskStatus
    {
        ReadyToStart,
        InProgress,
        ReadyForCollection,
        Done
    }

    public enum DepartmentType
    {
        CityImprovement,
        Delivery,
        Environment,
        Event,
        AnimalProtection,
        HumanRights
    }
}
