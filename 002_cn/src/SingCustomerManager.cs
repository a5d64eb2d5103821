/*
 * Keeps a list of customers in memory, each with its own item list, and mirrors it to a JSON file
 * under the app's persistent data folder. The single instance is built lazily by Instance and
 * reads the file once when constructed. After that, every add, edit or remove changes the list and
 * then rewrites the whole file through SaveData. Customers are keyed by the creation-time string
 * set in AddCustomer, and every lookup matches that string by equality.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LitJson;
using UnityEngine;

public class SingCustomerManager
{
    private static SingCustomerManager m_Manager = null;

    /// <summary>
    /// In-memory copy of the file. GetAllCustomerItems hands out this same list object, so callers
    /// see later changes made through the manager.
    /// </summary>
    private List<CustomerItems> m_CustomerItems;
    private string UI_CUSTOMER_PATH;

    private SingCustomerManager()
    {
        // Must be set before the next line, because GetDataFilePath reads it.
        UI_CUSTOMER_PATH = Application.persistentDataPath + "/torvatix/costomer/";
        string path = GetDataFilePath();
        if (File.Exists(path))
        {
            // SaveData also uses Encoding.Default, so the file is read and written with the same
            // platform encoding.
            using (StreamReader reader = new StreamReader(path, Encoding.Default))
            {
                string json = reader.ReadToEnd();
                m_CustomerItems = JsonMapper.ToObject<List<CustomerItems>>(json);
            }
        }
        else
        {
            m_CustomerItems = new List<CustomerItems>();
        }
    }

    /// <summary>
    /// The first call builds the manager and loads the file; every later call returns that same
    /// object.
    /// </summary>
    public static SingCustomerManager Instance()
    {
        if (m_Manager == null)
            m_Manager = new SingCustomerManager();
        return m_Manager;
    }

    private void SaveData()
    {
        string json = JsonMapper.ToJson(m_CustomerItems);
        byte[] bytes = Encoding.Default.GetBytes(json);
        // FileMode.Create truncates any existing file, so afterwards it holds exactly the current
        // list.
        using (FileStream stream = new FileStream(GetDataFilePath(), FileMode.Create))
        {
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }
    }

    /// <summary>
    /// Creates the folder on demand, so both the constructor and SaveData can rely on it existing.
    /// </summary>
    private string GetDataFilePath()
    {
        string dir = UI_CUSTOMER_PATH;
        if (!Directory.Exists(dir))
            Directory.CreateDirectory(dir);
        return dir + "customer.json";
    }

    public List<CustomerItems> GetAllCustomerItems()
    {
        return m_CustomerItems;
    }

    public void AddCustomer(string name, int sex, string phone, string desc)
    {
        CustomerItems customerItems = new CustomerItems();
        // The creation time, down to milliseconds in year-month-day hour:minute:second.fff form,
        // becomes the key that every later call matches on.
        customerItems.customer = new CustomerInfo(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), name, sex, phone, desc);
        customerItems.items = new List<ItemInfo>();
        m_CustomerItems.Add(customerItems);
        SaveData();
    }

    public void EditCustomer(string ctime, string name, int sex, string phone, string desc)
    {
        // Only the first customer with a matching key is changed; the file is rewritten even when
        // nothing matches.
        foreach (CustomerItems customerItems in m_CustomerItems)
        {
            if (customerItems.customer.m_Ctime != ctime)
                continue;
            customerItems.customer.m_Name = name;
            customerItems.customer.m_Sex = sex;
            customerItems.customer.m_Phone = phone;
            customerItems.customer.m_Desc = desc;
            break;
        }
        SaveData();
    }

    public void RemoveCustomer(string ctime)
    {
        for (int i = 0; i < m_CustomerItems.Count; i++)
        {
            if (m_CustomerItems[i].customer.m_Ctime == ctime)
            {
                // Breaking straight after Remove stops the loop before it reads indexes that have
                // shifted.
                m_CustomerItems.Remove(m_CustomerItems[i]);
                break;
            }
        }
        SaveData();
    }

    /// <summary>
    /// Returns the live item list for that customer, or null when no customer has that key.
    /// </summary>
    public List<ItemInfo> GetCustomerItems(string ctime)
    {
        foreach (CustomerItems customerItems in m_CustomerItems)
        {
            if (customerItems.customer.m_Ctime == ctime)
                return customerItems.items;
        }
        return null;
    }

    public void AddCustomerItem(string ctime, ItemInfo item)
    {
        foreach (CustomerItems customerItems in m_CustomerItems)
        {
            if (customerItems.customer.m_Ctime != ctime)
                continue;
            // If an item with the same id is already present, the call returns at once and nothing
            // is saved.
            foreach (ItemInfo existing in customerItems.items)
            {
                if (existing.id == item.id)
                    return;
            }
            // New items go to the front, so each list reads newest first.
            customerItems.items.Insert(0, item);
        }
        SaveData();
    }

    public void RemoveCustomerItem(string ctime, string itemid)
    {
        foreach (CustomerItems customerItems in m_CustomerItems)
        {
            if (customerItems.customer.m_Ctime != ctime)
                continue;
            // Removes only the first item with that id from each matching customer.
            for (int i = 0; i < customerItems.items.Count; i++)
            {
                ItemInfo existing = customerItems.items[i];
                if (existing.id == itemid)
                {
                    customerItems.items.Remove(existing);
                    break;
                }
            }
        }
        SaveData();
    }
}
