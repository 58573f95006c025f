// Stands in for the Arc Reactor asset's hit report: which launcher's ray hit, and where.
using UnityEngine;

public class ArcReactorHitInfo
{
    public ArcReactor_Launcher launcher;
    public RaycastHit raycastHit;

    public ArcReactorHitInfo(ArcReactor_Launcher launcher, RaycastHit raycastHit)
    {
        this.launcher = launcher;
        this.raycastHit = raycastHit;
    }
}
