/*
 * Runs a locomotive tile: it picks the model and materials from the first data value, orders the
 * cars that reach it and plays its start animation. Initialization sets the ID, colors the
 * decorations and steam, then offsets the model by the level's car count. TryConnectCar records
 * this locomotive's cars in arrival order and reports whether each one joined in sequence.
 * HandleLocomotiveAnimationAction queues the ride action and starts the squash loop in
 * FixedUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocomotiveTile : ARailTile
{
    [SerializeField]
    private List<MeshRenderer> m_Renderers;
    [SerializeField]
    private List<RailBase> m_DecorationBase;

    public CarAnimationData CarAnimationData;

    private bool m_PlayedFinishAnimation;
    public int ID { get; private set; }

    [SerializeField]
    private Transform m_LocomotiveTransform;
    [SerializeField]
    private ParticleSystem m_LocomotiveParticleSystem;
    [SerializeField]
    private ParticleSystemRenderer m_LocomotiveParticleRenderer;
    [SerializeField]
    private Transform m_LocomotiveCameraPivot;
    [SerializeField]
    private Transform m_AnimationParent;

    [SerializeField]
    private GameObject m_LocomotiveModel_ID0;
    [SerializeField]
    private GameObject m_LocomotiveModel_ID1;

    [SerializeField]
    private Material m_LocomotiveMaterial_LOC_ID0;
    [SerializeField]
    private Material m_LocomotiveMaterial_LOC_ID1;


    public Transform LocomotiveCameraPivot { get { return m_LocomotiveCameraPivot; } }

    private List<Car> m_CarList = new List<Car>();
    private float m_AnimationTimer;
    private float m_CurveTimer;
    private bool m_StartBounceAnimation;
    private int m_ConnectedCars;
    public int ConnectedCars { get { return m_ConnectedCars; } }
    public List<Car> CarList { get { return m_CarList; } }

    protected override void HandleInitialization(WorldPalette palette,TileList tileList, bool playerTile = false, Level level=null)
    {
        base.HandleInitialization(palette,tileList);

        if (Data.Values != null && Data.Values.Length > 0)
        {
            SetID(Data.Values[0]);
        }

        // Check if ID - change material
        for (int i = 0; i < m_Renderers.Count; i++)
        {
            if (ID == 0)
            {
                m_Renderers[i].material = tileList.MatLocomotive_L0_Copy;
            }
            else
            {
                m_Renderers[i].material = tileList.MatLocomotive_L1_Copy;
            }
        }

        for(int i = 0; i < m_DecorationBase.Count; i++)
        {
            RailBase r = m_DecorationBase[i];
            if (r != null)
            {
                r.Initialize(tileList);
                r.SetMaterials(palette);
            }
        }
        // new Material copies the shared material, so the palette's steam colors reach only this
        // locomotive's particles and leave the asset unchanged.
        Material mat = new Material(m_LocomotiveParticleRenderer.sharedMaterial);
        palette.LocomotiveSteamChannels.SetMaterialData(mat);
        m_LocomotiveParticleRenderer.material = mat;

        m_LocomotiveParticleSystem.Stop();
        UpdateLocomotivePosition(level);
    }

    public void SetID(int id)
    {
        ID = id;
        UpdateLocomotiveModel(ID);
    }

    public void UpdateLocomotiveModel(int id)
    {
        // Only IDs 0 and 1 switch the model; any other ID leaves both objects as they were.
        if (id == 0)
        {
            m_LocomotiveModel_ID0.SetActive(true);
            m_LocomotiveModel_ID1.SetActive(false);
        }else if(id == 1)
        {
            m_LocomotiveModel_ID0.SetActive(false);
            m_LocomotiveModel_ID1.SetActive(true);
        }
    }


    /// <summary>
    /// Returns true only when the car connects in order. Cars of another locomotive, docked cars
    /// and cars already listed (same Transform) return false and are not added; every other path
    /// adds the car. Example: CarIDs 0, 1, 2 arriving in turn give true, true, true, while 0 then 2
    /// gives true then false, because 2 - 0 is not 1.
    /// </summary>
    public bool TryConnectCar(Car car)
    {

        if (car.Data.LocomotiveID != ID) return false;
        if (car.IsDocked) return false;

        bool isBrokenConnectionExisting = false;


        // If the another car is already existing the list
        for(int i = 0; i < m_CarList.Count; i++)
        {
            if (m_CarList[i].Data.CarID < 0 || m_CarList[i].Data.LocomotiveID != ID)
            {
                isBrokenConnectionExisting = true;
            }
            if(car.Transform == m_CarList[i].Transform){
                return false;

            }
        }

        // Once any listed car has a negative CarID or another locomotive's ID, every later car is
        // still listed but reported false.
        if (isBrokenConnectionExisting)
        {
            m_CarList.Add(car);
            return false;
        }

        if(car.Data.CarID < 0 || car.Data.LocomotiveID != ID)
        {
            m_CarList.Add(car);
            return true;
        }


        if (car.Data.CarID >= 0 && car.Data.LocomotiveID == ID)
        {
            if ((m_CarList.Count == 0 && car.Data.CarID == 0) || (m_CarList.Count>0 && car.Data.CarID - m_CarList[m_CarList.Count-1].Data.CarID == 1))
            {
                // The CarID step is in sequence, but the car counts as connected only if the
                // previous car's WrongOrder is false; otherwise it is listed and reported false.
                if (m_CarList.Count == 0 && car.Data.CarID == 0 || m_CarList.Count > 0 && m_CarList[m_CarList.Count - 1].WrongOrder == false)
                {
                    m_CarList.Add(car);
                    return true;
                }
                else
                {
                    m_CarList.Add(car);
                    return false;
                }

            }
        }

        m_CarList.Add(car);
        return false;
    }

    public override void SetInitialState()
    {
        // A fresh list replaces the old one, so references taken earlier through CarList still
        // hold the previous cars.
        m_ConnectedCars = 0;
        m_CarList = new List<Car>();
    }

    private void UpdateLocomotivePosition(Level level)
    {
        // Starts at -1, so the result is the number of cars beyond the first: three matching cars
        // give 2.
        int carCount = -1;
        for (int i = 0; i < level.Data.Cars.Count; i++)
        {
            if(level.Data.Cars[i].CarID>=0 && level.Data.Cars[i].LocomotiveID == ID)
            {
                carCount++;
            }
        }
        MoveAnimationParent(carCount);
    }

    public void MoveAnimationParent(int carCount)
    {
        // x is 1.2 plus one unit per extra car. With carCount 2 the parent sits at 3.2; with no
        // cars, Max clamps -1 to 0 and gives 1.2.
        m_AnimationParent.localPosition = Vector3.right * 1.2f + Vector3.right*Mathf.Max(0,carCount);
    }
    public override AAction HandleCarAction(Car car, bool exiting)
    {
        // No action runs when a car leaves the locomotive; an entering car gets the base rail
        // behaviour.
        if (exiting) return null;
        return base.HandleCarAction(car, exiting);
    }

    public override void HandleSpecialActions()
    {
    }
    public void HandleLocomotiveAnimationAction(int tickDelay)
    {
        LocomotiveAnimationAction animationAction = new LocomotiveAnimationAction(m_LocomotiveTransform, CarAnimationData.StartRideCurve);
        animationAction.SetTickDelay(tickDelay);
        ActionManager.QueueTileAction(animationAction);
        // The bounce starts as soon as the action is queued, not when its tick delay runs out.
        m_StartBounceAnimation = true;
    }


    public void HandleParticleAction()
    {
        ActionManager.QueueTileAction(new LocomotiveSteamAction( m_LocomotiveParticleSystem));
    }


    private void FixedUpdate()
    {
        if (m_StartBounceAnimation)
        {

            // The start curve is read at five times the elapsed time, so its 0 to 1 span sets the
            // timer's rate over the first 0.2 seconds.
            m_AnimationTimer += Time.deltaTime * CarAnimationData.StartRideCurve.Evaluate(m_CurveTimer*5);
            m_CurveTimer += Time.deltaTime;
            float x = 1 + Mathf.Sin( m_AnimationTimer * 15) * 0.015f;
            // Sin(PI + a) equals -sin(a), so height shrinks by up to 2 percent while width and
            // depth grow by up to 1.5 percent, and the reverse. Nothing here clears the flag.
            float y = 1+Mathf.Sin(Mathf.PI+ m_AnimationTimer * 15)*0.02f;
            m_AnimationParent.localScale = new Vector3(x, y, x);
        }
    }


    public void IncrementConnectedCars()
    {
        m_ConnectedCars++;
    }
}
