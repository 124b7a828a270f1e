/*
 * Keeps a row of at most ten manq prefab copies as children of this object, placed 0.47 apart
 * along local x by their child index. Each add or remove moves the parent by half that gap, 0.235,
 * to keep the row centred, and setManq changes the count to n in one call. The move methods shift
 * the whole row, with the forward and back steps held to local z between 4 and 15.
 */
using UnityEngine;

public class ManqsScript : MonoBehaviour {

    public GameObject manq;

    public void addManq()
    {
        if(transform.childCount < 10)
        {
            GameObject newManq = Instantiate(manq, Vector3.one, new Quaternion(0, 180, 0, 0));
            newManq.transform.SetParent(transform);
            // childCount already counts the new child here, so it takes its own index: after two
            // others it sits at x 0.94.
            newManq.transform.localPosition = new Vector3((transform.childCount - 1) * 0.47f, 0, 0);
            newManq.transform.localRotation = new Quaternion(0, 180, 0, 0);

            transform.Translate(new Vector3(-0.235f, 0, 0));
        }
    }
    public void removeManq()
    {
        if (transform.childCount > 0)
        {
            GameObject newestManq = transform.GetChild(transform.childCount - 1).gameObject;
            Destroy(newestManq);
            transform.Translate(new Vector3(0.235f, 0, 0));
        }
    }

    public void moveRight()
    {
        transform.Translate(Vector3.right * 0.1f);
    }
    public void moveleft()
    {
        transform.Translate(Vector3.left * 0.1f);
    }
    public void moveforward()
    {
        if(transform.localPosition.z < 15)
            transform.Translate(Vector3.forward * 0.5f);
    }
    public void moveback()
    {
        if (transform.localPosition.z > 4)
            transform.Translate(Vector3.back * 0.5f);
    }

    public void setManq(int n, Vector3 p)
    {
        int dif = transform.childCount - n;

        if (dif < 0)
        {
            for (int i = 0; i < dif * -1; i++)
            {
                GameObject newManq = Instantiate(manq, Vector3.one, new Quaternion(0, 180, 0, 0));
                newManq.transform.SetParent(transform);
                newManq.transform.localPosition = new Vector3((transform.childCount - 1) * 0.47f, 0, 0);
                newManq.transform.localRotation = new Quaternion(0, 180, 0, 0);
            }
        }
        if (dif > 0)
        {
            removeManqs(dif);
        }
        transform.position = p;
    }
    public void setManq(int n)
    {
        int dif = transform.childCount - n;

        if (dif < 0)
        {
            for (int i = 0; i < dif * -1; i++)
            {
                GameObject newManq = Instantiate(manq, Vector3.one, new Quaternion(0, 180, 0, 0));
                newManq.transform.SetParent(transform);
                newManq.transform.localPosition = new Vector3((transform.childCount - 1) * 0.47f, 0, 0);
                newManq.transform.localRotation = new Quaternion(0, 180, 0, 0);
            }
        }
        if (dif > 0)
        {
            removeManqs(dif);
        }
        // dif is childCount minus n, so adding three (dif -3) moves the row 0.705 left, the same
        // as three addManq calls.
        transform.Translate(new Vector3(dif * 0.235f, 0, 0));
    }
    public void removeManqs(int dif)
    {
        // Destroy only takes effect at the end of the frame, so childCount and the indices hold
        // through the loop, and m - i steps back from the newest child.
        int m = transform.childCount - 1;
        for(int i = 0 ; i < dif ; i++)
        {
            Destroy(transform.GetChild(m - i).gameObject);
        }
    }
    public int getManqNumber()
    {
        return transform.childCount;
    }
    public Vector3 getManqPos()
    {
        return transform.position;
    }
}
