/*
 * Unity components for players and bricks sit beside plain XML record classes, and the static
 * SaveLoad turns live objects and GameManager fields into those records. Each create method reads
 * a component's transform and fields, usually scaling floats to truncated integers. The list
 * helpers wrap those records in a container. The Save methods write it as UTF-8 XML, and the load
 * methods read a disk file back into the same record type. A player's stun counter cdCo is drained
 * by the cdCoDown coroutine, which UserPlayer starts whenever undCd is nonzero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.IO;            //FOR STREAMREADER & WRITER
using System.Xml;
using System.Xml.Serialization;

public class Player : MonoBehaviour
{
    public int id=0;//0 non,1 south,2 nohrth
    public SpriteRenderer[] img; //img[0], img[1], img[2]
    public int lech=0; // =-1 qua trai,=1 qua phai, =0 thang

    public int undCd=0;
    public int cdCo=0;  // thoi gian choang
    public int hanChe;
	// Use this for initialization
	void Start () 
    {
    }

    // Update is called once per frame
    void Update () 
    {
	}

    /// <summary>
    /// Maps a direction code to sprites taken from GameManager.instance.sprites. Codes 3, 4 and -1
    /// change only img[0], while 6 and -2 change both img[1] and img[2], so img needs at least
    /// three entries. Any other code leaves every sprite as it was.
    /// </summary>
    public void setImg(int d)
    {
        switch (d)   
            //id =1: hướng bắc, =-1 hướng nam
            //goc tru ben phai; goc duong hUong trai
            //= 6 huong tren,=3 ben trai,4 ben phai,=0 huong duoi
        {
            case 3:
                img[0].sprite = GameManager.instance.sprites[5];
                break;
            case 4:
                img[0].sprite = GameManager.instance.sprites[4];
                break;

            case 6:
                img[1].sprite = GameManager.instance.sprites[3];
                img[2].sprite = GameManager.instance.sprites[3];
                break;
            case -1:
                img[0].sprite = GameManager.instance.sprites[1];
                break;

            case -2:
                img[1].sprite = GameManager.instance.sprites[0];
                img[2].sprite = GameManager.instance.sprites[0];
                break;
        }
    }
    /// <summary>
    /// Clears undCd before the first yield, so the Update that starts this coroutine does not start
    /// another copy on the next frame. Each loop waits one second and counts it only while the game
    /// is not paused. For example, cdCo 3 with one paused second takes four seconds to reach 0.
    /// hanChe is reset to 6 only when the count lands on exactly 0, so a cdCo that is already 0 or
    /// below ends the loop at once and leaves hanChe unchanged.
    /// </summary>
    public IEnumerator cdCoDown()
    {
        undCd = 0;
        while (cdCo > 0)
        {
            yield return new WaitForSeconds(1);
            if (!GameManager.instance.pause)
            {
                cdCo--;
                if (cdCo == 0)
                {
                    hanChe = 6;
                }
            }
        }
    }
}

[XmlRoot("playerList")]
public class PlayerContainerXml
{
    [XmlArray("players"), XmlArrayItem("p")]
    public List<PlayerXml> pL= new List<PlayerXml>();

}

[System.Serializable]
public class PlayerXml
{
    // hanChe =3: trai, 4 phai, 6 len 0 xuong
    [XmlAttribute("x")]
    public int locX;
    [XmlAttribute("a")]
    public int locA;

    [XmlAttribute("id")]
    public int id;

    [XmlAttribute("d")]
    public int cdCd;
    [XmlAttribute("ud")]
    public int udD;
}
public class UserPlayer : Player
{
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // undCd works as a start request that cdCoDown clears. Setting it nonzero again while a
        // countdown runs starts a second coroutine, and both then decrement cdCo.
        if (this.undCd != 0)
        {
            StartCoroutine(cdCoDown());    
        }
    }
    void OnTriggerEnter(Collider other)
    {
        // The box is deactivated before GameManager is told where it was, so the same box cannot
        // fire this trigger again. Its position is still readable after SetActive(false).
        if (other.gameObject.tag == "Box")
        {
            other.gameObject.SetActive(false);
            GameManager.instance.anDrtBox(other.transform.position);
        }
    }
}
/// <summary>
/// Holds two public vectors for other components to set or read, and has no behaviour of its own.
/// </summary>
public class dk : MonoBehaviour
{
    public Vector3 a1;
    public Vector3 a2;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
public class gach : MonoBehaviour
{
    public int mau=0; //mau:  0 xanh, 1 hoa, 2 vang
    public float tg=0;
	private SpriteRenderer img;
    /// <summary>
    /// The sprite renderer comes from the first child, so setImage works only after Awake has run
    /// and only if that child exists. tg is forced to 1.2 here, which overrides any value set in
    /// the inspector.
    /// </summary>
    void Awake()
    {
        this.img = transform.GetChild(0).GetComponent<SpriteRenderer>();
        tg = 1.2f;
    }
	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    /// <summary>
    /// Stores the level in mau and shows its colour. cap is used directly as an index into gColor,
    /// so it must be inside that array.
    /// </summary>
    public void setLv(int cap)
    {
        mau = cap;
        setImage(mau);
    }

    public void setImage(int m)
    {
        img.sprite = GameManager.instance.gColor[m];
    }
}
/// <summary>
/// Uses the same root and element names as PlayerContainerXml. The type handed to the serializer,
/// not the file, decides which record a file is read as.
/// </summary>
[XmlRoot("playerList")]
public class BrickContainerXml
{
    [XmlArray("players"), XmlArrayItem("p")]
    public List<bXml> pL = new List<bXml>();
}

[System.Serializable]
public class bXml
{
    [XmlAttribute("x")]
    public int locX;

    [XmlAttribute("z")]
    public int locZ;

    [XmlAttribute("lv")]
    public int lv;

    [XmlAttribute("hp")]
    public int hp;

    [XmlAttribute("g")]
    public int g;
}
public class BallXml
{
    [XmlAttribute("x")]
    public int locX;
    [XmlAttribute("z")]
    public int locZ;
    [XmlAttribute("dz")]
    public int dz;
    [XmlAttribute("dx")]
    public int dx;
    [XmlAttribute("v")]
    public int vt;
    [XmlAttribute("e")]
    public int efC;
}

public class GMXml
{
    [XmlAttribute("l")]
    public int life;
    [XmlAttribute("d")]
    public int man;
    [XmlAttribute("u")]
    public int uScore;
    [XmlAttribute("e")]
    public int eScore;

    [XmlAttribute("ms")]
    public bool ms;
    [XmlAttribute("dd")]
    public bool bang;
    [XmlAttribute("mt")]
    public int mT;
}

public class hsXml
{
    [XmlAttribute("h1")]
    public int hs1;
    [XmlAttribute("h2")]
    public int hs2;
    [XmlAttribute("h3")]
    public int hs3;
    [XmlAttribute("lv")]
    public int lv;
    [XmlAttribute("l")]
    public int ld;
}
public class SaveLoad
{
    // Save Load Player
    public static PlayerXml createPX(Player p)
    {
        int limitSign=0;
        // udD stores the sign of hanChe against the default 6: 9 gives 1, 3 gives -1 and 6 gives 0,
        // as loadPlayer reads it.
        if (p.hanChe > 6) limitSign = 1;
        else if (p.hanChe < 6) limitSign = -1;
 	    // x is truncated to whole units. The y rotation is stored in steps of 5 degrees, so 97
 	    // degrees becomes 19.4 and is saved as 19. Because eulerAngles.y lies in [0, 360), locA
 	    // stays between 0 and 71.
 	    return new PlayerXml
        {
            locX=(int)(p.transform.position.x),
            locA=(int)(p.transform.rotation.eulerAngles.y/5),
            cdCd=p.cdCo,
            id=p.id,
            udD=limitSign,

        };
    }
    /// <summary>
    /// Keeps the order of pl, so entry i of the container matches player i. An empty list gives an
    /// empty container.
    /// </summary>
    public static PlayerContainerXml createPLX(List<Player> pl)
    {
        List<PlayerXml> plx = new List<PlayerXml>();
        for(int i=0; i<pl.Count ; i++)
        {
            plx.Add(createPX(pl[i]));
        }
        return new PlayerContainerXml
        {
            pL=plx
        };
    }
    /// <summary>
    /// The writer is opened with append false, so an existing file is overwritten rather than
    /// extended. The using block flushes and closes it even if serialization throws.
    /// </summary>
    public static void SavePlayer(PlayerContainerXml pl, string filename)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(PlayerContainerXml));
        System.Text.Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");

        using(StreamWriter writer = new StreamWriter(filename, false, enc))
        {
            serializer.Serialize(writer, pl);
        }
    }
    /// <summary>
    /// FileMode.Open throws when the file does not exist. The stream is disposed after Deserialize
    /// returns.
    /// </summary>
    public static PlayerContainerXml LoadPlayer(string filename)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(PlayerContainerXml));
        using(FileStream stream = new FileStream(filename, FileMode.Open))
        {
            return serializer.Deserialize(stream) as PlayerContainerXml;  
        }

    }

    //Save Bricks
    public static bXml createB(gach g)
    {
        // Positions keep one decimal by scaling by 10 and truncating toward zero, so x = 1.25
        // gives 12 and x = -0.37 gives -3. The y rotation is kept in whole degrees, and hp is
        // never set here, so it keeps its default 0.
        return new bXml
        {
            locX=((int)(g.transform.position.x*10)),
            locZ=((int)(g.transform.position.z*10)),
            lv=g.mau, g=((int)(g.transform.rotation.eulerAngles.y))
        };
    }
    public static BrickContainerXml createGLX(List<gach> gl)
    {
        List<bXml> gxl = new List<bXml>();
        for(int i=0; i<gl.Count ; i++)
        {
            gxl.Add(createB(gl[i]));
        }
        return new BrickContainerXml
        {
            pL=gxl
        };
    }
    public static void SaveGach(BrickContainerXml gl, string filename)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(BrickContainerXml));
        System.Text.Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");

        using(StreamWriter writer = new StreamWriter(filename, false, enc))
        {
            serializer.Serialize(writer, gl);
        }
    }
    public static BrickContainerXml loadGach(string filename)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(BrickContainerXml));
        using(FileStream stream = new FileStream(filename, FileMode.Open))
        {
            return serializer.Deserialize(stream) as BrickContainerXml;  
        }
    }
    // SAVE BONG
    public static BallXml createBall(BallControl b)
    {
        // Position and direction keep five decimals by scaling by 100000, and speed keeps two by
        // scaling by 100. For example, vanToc 3.456 is stored as 345. A reader has to divide by
        // the same factors to restore the values.
        return new BallXml
        {
            locX=((int)(b.transform.position.x *100000)),
            locZ=((int)(b.transform.position.z *100000)),
            dx=((int)(b.direct.x*100000)),
            dz=((int)(b.direct.z*100000)),
            vt=((int)(b.vanToc*100)),
            efC=b.efCo
        };
    }
    public static void SaveBong(BallXml b, string filename)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(BallXml));
        System.Text.Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");

        using(StreamWriter writer = new StreamWriter(filename, false, enc))
        {
            serializer.Serialize(writer, b);
        }
    }
    public static BallXml loadBong(string filename)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(BallXml));
        using(FileStream stream = new FileStream(filename, FileMode.Open))
        {
            return serializer.Deserialize(stream) as BallXml;  
        }
    }

    // SAVE GM
    // save man choi .life . so man . so man cua Enemy
    public static GMXml createGM()
    {
        return new GMXml
        {
            life=GameManager.instance.life,
            man=GameManager.instance.stage,
            uScore=GameManager.instance.userScore,
            eScore=GameManager.instance.enemyScore,
            ms=GameManager.instance.music,
            bang=GameManager.instance.hienBang,
            mT=GameManager.instance.mission
        };

    }
    /// <summary>
    /// Copies the first five highScore entries in order. Entries 3 and 4 go to lv and ld, so the
    /// array must have at least five elements.
    /// </summary>
    public static hsXml taoHsX()
    {
        return new hsXml
        {
            hs1=GameManager.instance.highScore[0],
            hs2=GameManager.instance.highScore[1],
            hs3=GameManager.instance.highScore[2],
            lv=GameManager.instance.highScore[3],
            ld=GameManager.instance.highScore[4]
        };
    }
    /// <summary>
    /// Reads a GMXml from a disk path, in contrast to loadGMAll, which reads from Resources. SaveGM
    /// below writes the matching file.
    /// </summary>
    public static GMXml loadGM(string filename)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(GMXml));
        using(FileStream stream = new FileStream(filename, FileMode.Open))
        {
            return serializer.Deserialize(stream) as GMXml;  
        }
    }
    public static void SaveHS(hsXml b, string filename)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(hsXml));
        System.Text.Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");

        using(StreamWriter writer = new StreamWriter(filename, false, enc))
        {
            serializer.Serialize(writer, b);
        }
    }
    public static hsXml loadHS(string filename)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(hsXml));
        using(FileStream stream = new FileStream(filename, FileMode.Open))
        {
            return serializer.Deserialize(stream) as hsXml;  
        }
    }
    public static void SaveGM(GMXml b, string filename)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(GMXml));
        System.Text.Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");

        using(StreamWriter writer = new StreamWriter(filename, false, enc))
        {
            serializer.Serialize(writer, b);
        }
    }
    /// <summary>
    /// Unlike loadGM, this reads a TextAsset through Resources.Load, so filename is a Resources
    /// path without an extension, not a disk path. If nothing is found at that path, asset is null
    /// and the read throws.
    /// </summary>
    public static GMXml loadGMAll(string filename)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(GMXml));
        TextAsset asset=(TextAsset)Resources.Load(filename, typeof(TextAsset));
        // The asset's bytes are wrapped in memory so the same serializer can read them as a
        // stream, the way it reads files elsewhere.
        MemoryStream stream = new MemoryStream(asset.bytes);
        GMXml gm=serializer.Deserialize(stream) as GMXml;
        stream.Close();
        return gm;
    }

}
