using System;
using System.Xml.Serialization;
namespace DalviLio
{
/// <summary>
/// Output record of an evaporative-pad module sizing. The unit of each value is given in its
/// remarks. PadThickness is documented in centimetres, while the dimensions are in millimetres,
/// pressures in pascals and air flow in m3/s, so convert before combining values. The class is
/// public with public get/set properties, which is the shape XmlSerializer works with.
/// </summary>
public class DataOutV2
{
/// <summary>
/// Identificador do sistema, utilizado para validação dos dados de saída
/// </summary>
public string Guid { get; set; }
/// <summary>
/// Código de Erro de dimensionamento
/// </summary>
public int ErrorCode { get; set; }
/// <summary>
/// Código de identificação genérico do módulo de painéis evaporativos
/// </summary>
public string ProductCode { get; set; }
/// <summary>
/// Modelo do equipamento que faz o tratamento do ar, o painel evaporativo
/// </summary>
public string Model { get; set; }
/// <summary>
/// Espessura do painel de arrefecimento evaporativo
/// </summary>
/// <remarks>Atenção, este parâmetro está em centimetros</remarks>
public int PadThickness { get; set; }
/// <summary>
/// Largura total do módulo
/// </summary>
/// <remarks>Atenção, este parâmetro está em milimetros</remarks>
public double ExternalWidth { get; set; }
/// <summary>
/// Altura total do módulo
/// </summary>
/// <remarks>Atenção, este parâmetro está em milimetros</remarks>
public double ExternalHeight { get; set; }
/// <summary>
/// Comprimento total do módulo
/// </summary>
/// <remarks>Atenção, este parâmetro está em milimetros</remarks>
public double ExternalLength { get; set; }
/// <summary>
/// Largura interior disponível dentro da envolvente do módulo
/// </summary>
/// <remarks>Atenção, este parâmetro está em milimetros</remarks>
public double AvailableWidth { get; set; }
/// <summary>
/// Altura interior disponível dentro da envolvente do módulo
/// </summary>
/// <remarks>Atenção, este parâmetro está em milimetros</remarks>
public double AvailableHeight { get; set; }
/// <summary>
/// Indica se é para usar sempre eliminadores de gotas
/// </summary>
public bool UseAlwaysDropletEliminator { get; set; }
/// <summary>
/// Altitude, que é usada para calcular corretamente a pressão atmosférica
/// </summary>
/// <remarks>Atenção, este parâmetro está em metros</remarks>
public double Altitude { get; set; }
/// <summary>
/// Perda de carga do conjunto do sistema eliminador de gotas
/// </summary>
/// <remarks>Atenção, este parâmetro está em Pascais</remarks>
public double DropletEliminatorPressureDrop { get; set; }
/// <summary>
/// Perda de carga dos grupos de paineis evaporativos
/// </summary>
/// <remarks>Atenção, este parâmetro está em Pascais</remarks>
public double PanelPressureDrop { get; set; }
/// <summary>
/// Indica se no módulo é necessário colocar eliminadores de gotas ou não
/// </summary>
public bool IsDropletEliminatorRequired { get; set; }
/// <summary>
/// Indica se a perda de carga foi calculada com a existência do eliminador de gotas ou não
/// </summary>
public bool IncludeDropletEliminator { get; set; }
/// <summary>
/// Perda de carga total no módulo, somando o eliminador de gotas com os paineis evaporativos
/// </summary>
/// <remarks>Atenção, este parâmetro está em Pascais</remarks>
public double TotalPressureDrop { get; set; }
/// <summary>
/// Caudal de ar dimensionado
/// </summary>
/// <remarks>Atenção, este parâmetro está em m3/s</remarks>
public double AirFlow { get; set; }
/// <summary>
/// Eficiência de saturação
/// </summary>
public double EfficiencySat { get; set; }
/// <summary>
/// Superfície efetiva dos painéis arrefecedores evaporativos
/// </summary>
/// <remarks>Atenção, este parâmetro está em m2</remarks>
public double EffectiveSurface { get; set; }
/// <summary>
/// Velocidade de passagem do ar fazendo a transferência de calor
/// </summary>
/// <remarks>Atenção, este parâmetro está em m/s</remarks>
public double FaceVelocity { get; set; }
/// <summary>
/// Temperatura seca do ar à entrada do módulo
/// </summary>
/// <remarks>Atenção, este parâmetro está em graus celsius</remarks>
public double InDryBulbTemp { get; set; }
/// <summary>
/// Temperatura húmida do ar à entrada do módulo
/// </summary>
/// <remarks>Atenção, este parâmetro está em graus celsius</remarks>
public double InWetBulbTemp { get; set; }
/// <summary>
/// Humidade relativa do ar à entrada do módulo
/// </summary>
/// <remarks>Atenção, este parâmetro está percentagem</remarks>
public double InRelativeHumidity { get; set; }
/// <summary>
/// Humidade absoluta do ar à entrada do módulo
/// </summary>
/// <remarks>Atenção, este parâmetro está gramas de água/kg de ar seco</remarks>
public double InAbsoluteHumidity { get; set; }
/// <summary>
/// Temperatura húmida do ar à saída do módulo
/// </summary>
/// <remarks>Atenção, este parâmetro está em graus celsius</remarks>
public double OutWetBulbTemp { get; set; }
/// <summary>
/// Temperatura seca do ar à saída do módulo
/// </summary>
/// <remarks>Atenção, este parâmetro está em graus celsius</remarks>
public double OutDryBulbTemp { get; set; }
/// <summary>
/// Humidade absoluta do ar à saída do módulo
/// </summary>
/// <remarks>Atenção, este parâmetro está gramas de água/kg de ar seco</remarks>
public double OutAbsoluteHumidity { get; set; }
/// <summary>
/// Humidade relativa do ar à saída do módulo
/// </summary>
/// <remarks>Atenção, este parâmetro está percentagem</remarks>
public double OutRelativeHumidity { get; set; }
/// <summary>
/// Quantidade de água evaporada ao entrar em contacto com o ar a tratar
/// </summary>
/// <remarks>Atenção, este parâmetro está em kg/h</remarks>
public double EvaporatedWater { get; set; }
/// <summary>
/// Quantidade de água evaporada em litros por minuto
/// </summary>
public double EvaporatedWaterInLitresPerMin { get; set; }
/// <summary>
/// Água extraída, que tem que ser substituída à mesma velocidade pela água nova que vai alimentar os paineis evaporativos
/// </summary>
public double BleedOffWaterInLitresPerMin { get; set; }
/// <summary>
/// Descida máxima de temperatura que pode ser obtida à saída
/// </summary>
/// <remarks>Atenção, este parâmetro está em graus celsius</remarks>
public double MaxCoolingTempDecrease { get; set; }
/// <summary>
/// Densidade do ar à entrada
/// </summary>
public double InletAirDensity { get; set; }
/// <summary>
/// Densidade do ar à saída
/// </summary>
public double OutletAirDensity { get; set; }
/// <summary>
/// Número de paineis usados de 300 milímetros de profundidade
/// </summary>
public int N300 { get; set; }
/// <summary>
/// Número de paineis usados de 400 milímetros de profundidade
/// </summary>
public int N400 { get; set; }
/// <summary>
/// Número de paineis usados de 500 milímetros de profundidade
/// </summary>
public int N500 { get; set; }
/// <summary>
/// Número de paineis usados de 600 milímetros de profundidade
/// </summary>
public int N600 { get; set; }
/// <summary>
/// Caudal de água total dos paineis com 300 milímetros de profundidade
/// </summary>
/// <remarks>Atenção, este parâmetro está em l/min</remarks>
public double Irrigation300 { get; set; }
/// <summary>
/// Caudal de água total dos paineis com 400 milímetros de profundidade
/// </summary>
/// <remarks>Atenção, este parâmetro está em l/min</remarks>
public double Irrigation400 { get; set; }
/// <summary>
/// Caudal de água total dos paineis com 500 milímetros de profundidade
/// </summary>
/// <remarks>Atenção, este parâmetro está em l/min</remarks>
public double Irrigation500 { get; set; }
/// <summary>
/// Caudal de água total dos paineis com 600 milímetros de profundidade
/// </summary>
/// <remarks>Atenção, este parâmetro está em l/min</remarks>
public double Irrigation600 { get; set; }
/// <summary>
/// Caudal total de água para alimentar todos os painéis
/// </summary>
/// <remarks>Atenção, este parâmetro está em l/min</remarks>
public double TotalIrrigation { get; set; }
/// <summary>
/// Número total de módulos usados no sistema de painéis evaporativos
/// </summary>
public int NumberOfCassettes { get; set; }
/// <summary>
/// Peso total dos painéis a seco, ou seja, sem água
/// </summary>
/// <remarks>Atenção, este parâmetro está em kg</remarks>
public double WeightDry { get; set; }
/// <summary>
/// Peso total dos painéis a húmido, ou seja, com água
/// </summary>
/// <remarks>Atenção, este parâmetro está em kg</remarks>
public double WeightWet { get; set; }
/// <summary>
/// Consumo total de água para alimentar todo o sistema
/// </summary>
public double TotalWaterConsumption { get; set; }
/// <summary>
/// Ligação de entrada de água
/// </summary>
public string WaterInletConnectionSize { get; set; }
/// <summary>
/// Ligação de saída de água
/// </summary>
public string WaterOutletConnectionSize { get; set; }
/// <summary>
/// Consumo elétrico da bomba que faz circular água pelos paineis evaporativos
/// </summary>
/// <remarks>Atenção, este parâmetro está em Watt</remarks>
public double PumpConsumption { get; set; }
/// <summary>
/// Tipo de ligação elétrica da bomba
/// </summary>
public string PumpConnection { get; set; }
/// <summary>
/// Indica o lado de entrada da água nos paineis
/// </summary>
public string InletWaterConnectionSideCode { get; set; }
/// <summary>
/// Indica o lado de saída da água nos paineis
/// </summary>
public string OutletWaterConnectionSideCode { get; set; }
/// <summary>
/// Altura do agrupamento de painéis, ou seja, altura total da cortina de painéis evaporativos
/// </summary>
/// <remarks>Atenção, este parâmetro está em milimetros</remarks>
public double CassettesHeight { get; set; }
/// <summary>
/// <para>Código que identifica um acessório que fica na zona de drenagem da água dentro do módulo, para nivelar a água que é usada e que sai ainda quente.
/// Também é usada para retirar o excesso de água.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac001 { get; set; }
/// <summary>
/// <para>Este kit tem como principal funcionalidade alimentar os painéis e bombear água deixando-o em circuito fechado.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac002 { get; set; }
/// <summary>
/// <para>Estes são os dispositivos que consomem a água pulverizada e transferem água para o ar que passa, refrigerando-o.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac003 { get; set; }
/// <summary>
/// <para>Sistema de alimentação elétrica fora do módulo, que controla modo manual ou automático.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac004 { get; set; }
/// <summary>
/// <para>Sonda de temperatura que serve para enviar sinais de temperatura ao módulo de controlo.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac005 { get; set; }
/// <summary>
/// <para>Kit para atenuar e direcionar o vento exterior para fora do módulo de forma a evitar a entrada de partículas ou líquidos.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac006 { get; set; }
/// <summary>
/// <para>Supercial de 300 milímetros de espessura que atua como elemento de transferência de calor entre o ar e a água que arrefece o ar</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac007 { get; set; }
/// <summary>
/// <para>Supercial de 400 milímetros de espessura que atua como elemento de transferência de calor entre o ar e a água que arrefece o ar</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac008 { get; set; }
/// <summary>
/// <para>Supercial de 500 milímetros de espessura que atua como elemento de transferência de calor entre o ar e a água que arrefece o ar</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac009 { get; set; }
/// <summary>
/// <para>Supercial de 600 milímetros de espessura que atua como elemento de transferência de calor entre o ar e a água que arrefece o ar</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac010 { get; set; }
/// <summary>
/// <para>Sistema de filtração de água, onde se faz passar a água de alimentação ou de substituição pela qual se evaporou.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac011 { get; set; }
/// <summary>
/// <para>Sistema de alarme acústico, que alerta o utilizador para ações de manutenção necessárias, ou alteração do estado de funcionamento ou de segurança do painel.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac012 { get; set; }
/// <summary>
/// <para>Kit de automatismos de controlo, que permite comandar localmente o modo manual ou automático, ligar e desligar o módulo e selecionar o nível de humidade pretendida.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac013 { get; set; }
/// <summary>
/// <para>Kit para comunicação de dados usando o protocolo Rbus, à escolha do utilizador.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac014 { get; set; }
/// <summary>
/// <para>Kit para comunicação de dados usando o protocolo RS485, à escolha do utilizador.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac015 { get; set; }
/// <summary>
/// <para>Kit para comunicação de dados usando o protocolo TCPIP, à escolha do utilizador.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac016 { get; set; }
/// <summary>
/// <para>Isolante térmico, para ser colocador à volta da envolvente do módulo.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac017 { get; set; }
/// <summary>
/// <para>Kit que serve para isolar térmicamente a tubagem de água quente que sai do módulo, para necessidades de aproveitamento ou drenagem.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac018 { get; set; }
/// <summary>
/// <para>Sonda para registo da temperatura do ar a alimentar o módulo de painéis evaporativos.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac019 { get; set; }
/// <summary>
/// <para>Adaptador de tubagem de 3 para 4 polegadas, para os tanques opcionais.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac020 { get; set; }
/// <summary>
/// <para>Adaptador de tubagem de 3 para 4 polegadas, para os tanques opcionais.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac021 { get; set; }
/// <summary>
/// <para>Sistema de venezianas estáticas colocadas por cima da entrada de ar, para evitar a entrada de chuva durante o funcionamento em modo condensação
/// ou em caso de paragem de ventilação durante chuvadas.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac022 { get; set; }
/// <summary>
/// <para>Estrutura metálica que serve para suporte de todos os módulos que constituem o sistema, indicando-se a quantidade de metros lineares de perfil necessários.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac023 { get; set; }
/// <summary>
/// <para>Restrição de passagem para o caudal de ar, para o modelo de módulo CR013. Além das dimensões interiores para a instalação dos paineis evaporativos,
/// o modelo CR013 está equipado com ventiladores com alimentação trifásica à frequência de 50 Hertz. A utilização destes ventiladores poderá exigir mais
/// caudal de ar do que o necessário em casos em que o pêso específico do ar é substancialmente inferior ao do ar padrão, utilizado como base para os certificados.
/// Sendo necessário, vêm juntamente com o módulo orifícios com os diâmetros necessários na quantidade exigida para redução do caudal total de ar.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac030 { get; set; }
/// <summary>
/// <para>Restrição de passagem para o caudal de ar, para o modelo de módulo CR018. Além das dimensões interiores para a instalação dos paineis evaporativos,
/// o modelo CR018 está equipado com ventiladores com alimentação trifásica à frequência de 50 Hertz. A utilização destes ventiladores poderá exigir mais
/// caudal de ar do que o necessário em casos em que o pêso específico do ar é substancialmente inferior ao do ar padrão, utilizado como base para os certificados.
/// Sendo necessário, vêm juntamente com o módulo orifícios com os diâmetros necessários
/// na quantidade exigida para redução do caudal total de ar.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac031 { get; set; }
/// <summary>
/// <para>Restrição de passagem para o caudal de ar, para o modelo de módulo CR023. Além das dimensões interiores para a instalação dos paineis evaporativos,
/// o modelo CR023 está equipado com ventiladores com alimentação trifásica à frequência de 50 Hertz.
/// A utilização destes ventiladores poderá exigir mais caudal de ar do que o necessário em casos em que o pêso específico do ar é substancialmente inferior ao do ar padrão,
/// utilizado como base para os certificados. Sendo necessário, vêm juntamente com o módulo orifícios com os diâmetros necessários na quantidade exigida para redução do caudal total de ar.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac032 { get; set; }
/// <summary>
/// <para>Restrição de passagem para o caudal de ar, para o modelo de módulo CR030. Além das dimensões interiores para a instalação dos paineis evaporativos,
/// o modelo CR030 está equipado com ventiladores com alimentação trifásica à frequência de 50 Hertz.
/// A utilização destes ventiladores poderá exigir mais caudal de ar do que o necessário em casos em que o pêso específico do ar é substancialmente inferior ao do ar padrão,
/// utilizado como base para os certificados. Sendo necessário, vêm juntamente com o módulo orifícios com os diâmetros necessários na quantidade exigida para redução do caudal total de ar.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac033 { get; set; }
/// <summary>
/// <para>Restrição de passagem para o caudal de ar, para o modelo de módulo CR040. Além das dimensões interiores para a instalação dos paineis evaporativos,
/// o modelo CR040 está equipado com ventiladores com alimentação trifásica à frequência de 50 Hertz.
/// A utilização destes ventiladores poderá exigir mais caudal de ar do que o necessário em casos em que o pêso específico do ar é substancialmente inferior ao do ar padrão,
/// utilizado como base para os certificados.
/// Sendo necessário, vêm juntamente com o módulo orifícios com os diâmetros necessários na quantidade exigida para redução do caudal total de ar.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac034 { get; set; }
/// <summary>
/// <para>Silenciador que é colocado ao longo do módulo, para a parte de baixo, para reduzir os níveis sonoros emitidos pelo módulo de tratamento.</para>
/// </summary>
/// <remarks>Atenção, quantidade e código do acessório</remarks>
public int Ac035 { get; set; }
/// <summary>
/// <para>Este é o valor de venda do HEF2 se essa for a opção tomada.</para>
/// </summary>
public double Hef2PriceList { get; set; }
/// <summary>
/// <para>Este é o valor de venda dos acessórios se essa(s) for(em) a(s) opção(ões) tomadas.</para>
/// </summary>
public double Hef2OptionsPriceList { get; set; }
/// <summary>
/// <para>Este é o valor de venda total, ou seja, o que acumula os acessórios e o HEF2.</para>
/// </summary>
public double TotalPriceList { get; set; }
/// <summary>
/// Indica se o módulo é ou não VDI
/// <para>Quando é VDI, o preenchimento das variáveis, necessita de algumas alterações.</para>
/// </summary>
public bool IsVDI { get; set; }
/// <summary>
/// Public parameterless constructor. XmlSerializer, which this file imports, needs one to create
/// the object before it sets the properties during deserialization. Removing it would break
/// deserialization into this type, even while the copying constructor below still exists.
/// </summary>
public DataOutV2()
{
}
/// <summary>
/// Builds a V2 result as a field-by-field copy of an existing sizing result. Nothing is
/// recalculated or checked here: totals such as TotalPressureDrop, TotalIrrigation and
/// TotalPriceList are copied as given, not rebuilt from their parts. So if the source is
/// inconsistent (for example, TotalPriceList differing from Hef2PriceList plus
/// Hef2OptionsPriceList), the copy is inconsistent in the same way. A null sourceDataOut throws
/// NullReferenceException on the first assignment, before any field is set. Any property added to
/// this class must also be assigned here, or it keeps its default (0, false or null) in every
/// copied result.
/// </summary>
public DataOutV2(OpenHVAC.MediaPadEvaporative.DataOut sourceDataOut)
{
// Guid is copied unchanged, so the V2 result keeps the identifier used to validate and look up the
// original output.
Guid = sourceDataOut.Guid;
ErrorCode = sourceDataOut.ErrorCode;
ProductCode = sourceDataOut.ProductCode;
Model = sourceDataOut.Model;
PadThickness = sourceDataOut.PadThickness;
ExternalWidth = sourceDataOut.ExternalWidth;
ExternalHeight = sourceDataOut.ExternalHeight;
ExternalLength = sourceDataOut.ExternalLength;
AvailableWidth = sourceDataOut.AvailableWidth;
AvailableHeight = sourceDataOut.AvailableHeight;
UseAlwaysDropletEliminator = sourceDataOut.UseAlwaysDropletEliminator;
Altitude = sourceDataOut.Altitude;
DropletEliminatorPressureDrop = sourceDataOut.DropletEliminatorPressureDrop;
PanelPressureDrop = sourceDataOut.PanelPressureDrop;
IsDropletEliminatorRequired = sourceDataOut.IsDropletEliminatorRequired;
IncludeDropletEliminator = sourceDataOut.IncludeDropletEliminator;
// TotalPressureDrop is documented as the droplet-eliminator drop plus the panel drop. It is
// copied, not summed here, so for example 20 Pa + 80 Pa gives 100 Pa only if the source already
// holds 100.
TotalPressureDrop = sourceDataOut.TotalPressureDrop;
AirFlow = sourceDataOut.AirFlow;
EfficiencySat = sourceDataOut.EfficiencySat;
EffectiveSurface = sourceDataOut.EffectiveSurface;
FaceVelocity = sourceDataOut.FaceVelocity;
InDryBulbTemp = sourceDataOut.InDryBulbTemp;
InWetBulbTemp = sourceDataOut.InWetBulbTemp;
InRelativeHumidity = sourceDataOut.InRelativeHumidity;
InAbsoluteHumidity = sourceDataOut.InAbsoluteHumidity;
OutWetBulbTemp = sourceDataOut.OutWetBulbTemp;
OutDryBulbTemp = sourceDataOut.OutDryBulbTemp;
OutAbsoluteHumidity = sourceDataOut.OutAbsoluteHumidity;
OutRelativeHumidity = sourceDataOut.OutRelativeHumidity;
EvaporatedWater = sourceDataOut.EvaporatedWater;
EvaporatedWaterInLitresPerMin = sourceDataOut.EvaporatedWaterInLitresPerMin;
BleedOffWaterInLitresPerMin = sourceDataOut.BleedOffWaterInLitresPerMin;
MaxCoolingTempDecrease = sourceDataOut.MaxCoolingTempDecrease;
InletAirDensity = sourceDataOut.InletAirDensity;
OutletAirDensity = sourceDataOut.OutletAirDensity;
// Pad counts per depth (300, 400, 500 and 600 mm) and, further on, the matching irrigation flows
// are copied separately. They stay consistent with each other only because they come from the same
// source object.
N300 = sourceDataOut.N300;
N400 = sourceDataOut.N400;
N500 = sourceDataOut.N500;
N600 = sourceDataOut.N600;
Irrigation300 = sourceDataOut.Irrigation300;
Irrigation400 = sourceDataOut.Irrigation400;
Irrigation500 = sourceDataOut.Irrigation500;
Irrigation600 = sourceDataOut.Irrigation600;
TotalIrrigation = sourceDataOut.TotalIrrigation;
NumberOfCassettes = sourceDataOut.NumberOfCassettes;
WeightDry = sourceDataOut.WeightDry;
WeightWet = sourceDataOut.WeightWet;
TotalWaterConsumption = sourceDataOut.TotalWaterConsumption;
// Connection sizes and side codes are strings and are copied by reference. Strings are immutable,
// so the copy still cannot change the source's values.
WaterInletConnectionSize = sourceDataOut.WaterInletConnectionSize;
WaterOutletConnectionSize = sourceDataOut.WaterOutletConnectionSize;
PumpConsumption = sourceDataOut.PumpConsumption;
PumpConnection = sourceDataOut.PumpConnection;
InletWaterConnectionSideCode = sourceDataOut.InletWaterConnectionSideCode;
OutletWaterConnectionSideCode = sourceDataOut.OutletWaterConnectionSideCode;
CassettesHeight = sourceDataOut.CassettesHeight;
// Accessory fields hold quantities, and the code is the property name itself. They are copied one
// by one, Ac001 to Ac023 and then Ac030 to Ac035, in the same order as they are declared.
Ac001 = sourceDataOut.Ac001;
Ac002 = sourceDataOut.Ac002;
Ac003 = sourceDataOut.Ac003;
Ac004 = sourceDataOut.Ac004;
Ac005 = sourceDataOut.Ac005;
Ac006 = sourceDataOut.Ac006;
Ac007 = sourceDataOut.Ac007;
Ac008 = sourceDataOut.Ac008;
Ac009 = sourceDataOut.Ac009;
Ac010 = sourceDataOut.Ac010;
Ac011 = sourceDataOut.Ac011;
Ac012 = sourceDataOut.Ac012;
Ac013 = sourceDataOut.Ac013;
Ac014 = sourceDataOut.Ac014;
Ac015 = sourceDataOut.Ac015;
Ac016 = sourceDataOut.Ac016;
Ac017 = sourceDataOut.Ac017;
Ac018 = sourceDataOut.Ac018;
Ac019 = sourceDataOut.Ac019;
Ac020 = sourceDataOut.Ac020;
Ac021 = sourceDataOut.Ac021;
Ac022 = sourceDataOut.Ac022;
Ac023 = sourceDataOut.Ac023;
Ac030 = sourceDataOut.Ac030;
Ac031 = sourceDataOut.Ac031;
Ac032 = sourceDataOut.Ac032;
Ac033 = sourceDataOut.Ac033;
Ac034 = sourceDataOut.Ac034;
Ac035 = sourceDataOut.Ac035;
// List prices are copied without any currency or rounding step. TotalPriceList is documented as
// the sum of the HEF2 price and the options, but only the source guarantees that.
Hef2PriceList = sourceDataOut.Hef2PriceList;
Hef2OptionsPriceList = sourceDataOut.Hef2OptionsPriceList;
TotalPriceList = sourceDataOut.TotalPriceList;
// IsVDI is the only value taken from a method call (IsVdi()) rather than a property of the source,
// so it reflects whatever that method works out at copy time. The documentation of IsVDI says
// several fields are filled differently for VDI modules, yet this constructor copies them all the
// same way and leaves any VDI-specific handling to the source object.
IsVDI = sourceDataOut.IsVdi();
}
}
/// <summary>
/// Input holder for steam humidifier sizing. The project Guid is here; the other inputs are in
/// SteamCalculator.cs.
/// </summary>
partial class SteamCalcDataIn
{
/// <summary>
/// Identificador do projeto. Permite obter os valores de saída do dimensionamento.
/// </summary>
public string Guid { get; set; }
}
/// <summary>
/// Carries the project Guid; the steam sizing members are in SteamCalculator.cs.
/// </summary>
partial class SteamCalculator
{
/// <summary>
/// Identificador do projeto. Permite obter os valores de saída do dimensionamento.
/// </summary>
public string Guid { get; set; }
}
/// <summary>
/// Output holder for steam sizing. The project Guid used to retrieve the sizing outputs is here;
/// the outputs are in SteamCalculator.cs.
/// </summary>
partial class SteamCalcDataOut
{
/// <summary>
/// Identificador do projeto. Permite obter os valores de saída do dimensionamento.
/// </summary>
public string Guid { get; set; }
}
}
