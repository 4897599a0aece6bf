using UnityEngine;
using System.Text;
#if (!UNITY_WP8)
#endif

public class DataMaskManager
{
#region BitChiftingMaskingMethods

    // I used the simple bit shifting masking as only to have to manage one masking variable (MASK_SEED) accross all function
    static int CHAR_BIT = 8;
    static uint MASK_SEED = 1234;

    //  Basic bit rotation functions (just like rol/ror in cpu )
    static uint ror(uint x,int moves){
        return (x >> moves) | (x << ((CHAR_BIT * 4) - moves));
    }
    static uint rol(uint x,int moves){
        return (x << moves) | (x >> ((CHAR_BIT * 4) - moves));
    }

    //  Encrypt and decrypt are the same steps in reverse order which allows 
    //  you to unmask a value knowing the MASK_SEED. This float/int one is the most important one
    static uint encrypt(int x,uint mask){
        uint code = (uint)x ^ mask;         //  mask the starting bit       (xxx ^ XOR_MASK)
        code = ror(code,3);                 //  rotate right three times    (ror(x,3) )
        code = code ^ mask ;                //  mask the start bit again    (XOR_MASK ^ xxx)
        code = rol(code,7);                 //  rotate left 7 times ( rol(x,7) )
        return code;                        //  return the masked value
    }
    static uint decrypt(int x,uint mask){
        //  recover NOTE!!! this must go in reverse since all the functions are not commutative

        uint code = ror((uint)x,7);         //  NOTE this is different order reverse all functions are not commutative
                                            //  rotate right 7 times ( ror(x,7) )
        code = code ^ mask ;                //  mask the start bit again    (XOR_MASK ^ xxx)
        code = rol(code,3);                 //  rotate left three times    (rol(x,3) )
        code = code ^ mask;                 //  mask the starting bit       (xxx ^ XOR_MASK)
        return code;                     
    }
    
    // Mask an float/int
    public static int Mask(int f)
    {
        uint masked = encrypt(f, MASK_SEED);
        return (int)masked;                        
    }

    // Unmask an float/int
    public static int Unmask(int f)
    {
        uint unmasked = decrypt(f, MASK_SEED);
        return (int)unmasked;           
    }

    // Mask an ASCII string
    public static string Mask(string f)
    {
        string masked = "";
        for (int i = 0; i < f.Length; i++)
        {
            uint c = f[i];
            uint cMasked = c ^ MASK_SEED;
            masked += ((char)cMasked).ToString();
        }
        return masked;
    }

    // Unmask an ASCII string
    public static string Unmask(string f)
    {
        string unmasked = "";
        for (int i = 0; i < f.Length; i++)
        {
            uint c = f[i];
            uint cUnmasked = c ^ MASK_SEED;
            unmasked += ((char)cUnmasked).ToString();
        }
        return unmasked;
    }
#endregion

#region InterfaceMethods
    // Masks and sets the int at the specified key - this is to prevent and value tampering.
    public static void SetEncryptedInt(string key, int def)
    {
        PlayerPrefs.SetInt(DataMaskManager.Mask(key), DataMaskManager.Mask(def));
    }

    // Gets and unmasks the int. If the int is default, we sets it in the PlayerPref so that it can be looked up in the future.
    public static int GetDecryptedInt(string key, int def)
    {
        int value = DataMaskManager.Unmask(PlayerPrefs.GetInt(DataMaskManager.Mask(key), DataMaskManager.Mask(def)));
        if(value == def)
        {
            SetEncryptedInt(key, def);
        }
        return value;
    }

    // Mask and set the string value 
    public static void SetEncryptedString(string key, string def)
    {
        PlayerPrefs.SetString(DataMaskManager.Mask(key), DataMaskManager.Mask(def));
    }

    // Unmask the string value
    public static string GetDecryptedString(string key, string def)
    {
        string value = DataMaskManager.Unmask(PlayerPrefs.GetString(DataMaskManager.Mask(key), DataMaskManager.Mask(def)));
        if (value == def)
        {
            SetEncryptedString(key, def);
        }
        return value;
    }
#endregion
}
